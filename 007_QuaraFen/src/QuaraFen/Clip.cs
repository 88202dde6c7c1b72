using System;

namespace QuaraFen {
	/// <summary>
	/// Класс описывающий файлы AVI в видеопроекте
	/// </summary>
	public class Clip {

		public Clip() { }

		public Clip(string FileName) {
			this.FileName = FileName;
		}

		/// <summary>
		/// Имя файла AVI файла с клипом
		/// </summary>
		private string _FileName = "";
		/// <summary>
		/// Имя файла AVI файла с клипом
		/// </summary>
		public string FileName {
			get {
				return _FileName;
			}
			set {
				// тут автоматически декодируем имя файла в проект и в камеру
				int pos = value.ToUpper().IndexOf("CAM");
				if(pos == -1) {
					_Cam = 1;
				} else {
					pos = pos + 3;
					_Cam = 0;
					while(pos < value.Length && value[pos] >= '0' && value[pos] <= '9') {
						_Cam = _Cam * 10 + value[pos++] - '0';
					}
					if(_Cam == 0){
						_Cam = 1;
					}
				}
				_OrdNum = 0;
				_FileName = value;
			}
		}

		private string _FileNameNew = "";

		public string FileNameInProject {
			get {
				return _FileNameNew;
			}
			set {
				_FileNameNew = value;
			}
		}

		/// <summary>
		/// Номер камеры, с которой снималось видео
		/// </summary>
		private int _Cam = 0;
		/// <summary>
		/// Номер камеры, с которой снималось видео
		/// </summary>
		public int Cam {
			get {
				return this._Cam;
			}
			set {
				this._Cam = value;
			}
		}

		/// <summary>
		/// Порядковый номер клипа отклонений
		/// </summary>
		private int _OrdNum = 0;
		/// <summary>
		/// Порядковый номер клипа отклонений
		/// </summary>
		public int Order {
			get {
				return this._OrdNum;
			}
			set {
				this._OrdNum = value;
			}
		}
	}
}
