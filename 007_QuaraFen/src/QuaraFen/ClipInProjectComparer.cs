using System;
using System.Collections;

namespace QuaraFen {
	public class ClipInProjectComparer:IComparer {
		/// <summary>
		/// Метод реализующий функционал сравнения 
		/// </summary>
		/// <param name="x">Левый клип</param>
		/// <param name="y">Правый клип</param>
		/// <returns>Результат сравнения</returns>
		public int Compare(object x, object y) {
			// Sorts by period. Within a period, clips with different offsets are ordered by Order,
			// and only clips with equal offsets are ordered by Type. Any pair that is not two
			// ClipInProject objects compares as equal.
			if(x is ClipInProject && y is ClipInProject) {
				ClipInProject a = (ClipInProject)x;
				ClipInProject b = (ClipInProject)y;
				if(a.Period != b.Period)
					return a.Period.CompareTo(b.Period);
				else
					if(a.Offset != b.Offset)
						return a.Order.CompareTo(b.Order);
					else
						return a.Type.CompareTo(b.Type);
			} else {
				return 0;
			}
		}
	}
}
