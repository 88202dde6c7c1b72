using System;
using System.Collections;

namespace QuaraFen {
	/// <summary>
	/// Компаратор клипов внутри проекта
	/// </summary>
	public class ClipComparer:IComparer {
		/// <summary>
		/// Метод реализующий функционал сравнения 
		/// </summary>
		/// <param name="x">Левый клип</param>
		/// <param name="y">Правый клип</param>
		/// <returns>Результат сравнения</returns>
		public int Compare(object x, object y) {
			// Sorts by order, then camera; any pair that is not two Clip objects compares as
			// equal.
			if(x is Clip && y is Clip) {
				Clip a = (Clip)x;
				Clip b = (Clip)y;
				if(a.Order == b.Order)
					return a.Cam.CompareTo(b.Cam);
				else
					return a.Order.CompareTo(b.Order);
			} else {
				return 0;
			}
		}
	}
}
