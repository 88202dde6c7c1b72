using System;

namespace QuaraFen {
	/// <summary>
	/// Класс описывающий клип в видеопроекте. В один текущий видеоклип может быть включено несколько файлов детализации.
	/// </summary>
	public class ClipInProject {
		/// <summary>
		/// Описание видео в проекте в текстовом формате
		/// </summary>
		private string _Title = "";
		/// <summary>
		/// Описание видео в проекте в текстовом формате
		/// </summary>
		public string Title
		{
			get {
				return this._Title;
			}
			set {
				this._Title = value;
			}
		}

		/// <summary>
		/// Период записи видеоклипа
		/// </summary>
		private int _Period = 0;
		/// <summary>
		/// Период записи видеоклипа
		/// </summary>
		public int Period
		{
			get {
				return this._Period;
			}
			set {
				this._Period = value;
			}
		}

		/// <summary>
		/// Смещение относительно начала периода в секундах
		/// </summary>
		private int _Offset = 0;
		/// <summary>
		/// Смещение относительно начала периода в секундах
		/// </summary>
		public int Offset
		{
			get {
				return this._Offset;
			}
			set {
				this._Offset = value;
			}
		}

		/// <summary>
		/// Порядковый номер клипа в проекте
		/// </summary>
		private int _Order = 0;
		/// <summary>
		/// Порядковый номер клипа в проекте
		/// </summary>
		public int Order
		{
			get {
				return this._Order;
			}
			set {
				this._Order = value;
			}
		}

		/// <summary>
		/// Необходимость установки переходов между клипами 1 - разрешено, 0 - запрещено
		/// </summary>
		private int _Type = 0;
		/// <summary>
		/// Необходимость установки переходов между клипами 1 - разрешено, 0 - запрещено
		/// </summary>
		public int Type {
			get {
				return this._Type;
			}
			set {
				this._Type = value;
			}
		}

		/// <summary>
		/// Набор клипов для данного периода
		/// </summary>
		private Clip[] _Clips = new Clip[0];
		/// <summary>
		/// Набор клипов для данного периода
		/// </summary>
		public Clip[] Clips {
			get {
				return this._Clips;
			}
		}

		/// <summary>
		/// Прибавляет клип
		/// </summary>
		/// <param name="FileName">Файл с клипом</param>
		public Clip ClipAdd(string FileName) {
			// The array grows by one on each add, and order is the 1-based position.
			Array.Resize<Clip>(ref this._Clips, this._Clips.Length + 1);
			this._Clips[this._Clips.Length - 1] = new Clip(FileName);
			this._Clips[this._Clips.Length - 1].Order = this._Clips.Length;
			return this._Clips[this._Clips.Length - 1];
		}

		/// <summary>
		/// Прибавляет клип
		/// </summary>
		/// <param name="Clip">Файл с клипом</param>
		public Clip ClipAdd(Clip Clip) {
			// Copies name, project name and camera into a new Clip, so the clips stay independent;
			// order is given by the new position, not taken from the source.
			int n = this._Clips.Length;
			Array.Resize<Clip>(ref this._Clips, n + 1);
			this._Clips[n] = new Clip();
			this._Clips[n].FileName = Clip.FileName;
			this._Clips[n].FileNameInProject = Clip.FileNameInProject;
			this._Clips[n].Order = n + 1;
			this._Clips[n].Cam = Clip.Cam;
			return this._Clips[n];
		}

		/// <summary>
		/// Метод объединяет два клипа - перенос информации oт одного в другой
		/// </summary>
		/// <param name="cp">Копия переносимого клипа</param>
		/// <returns>Удаётся выполнить объединение или нет</returns>
		public bool Merge(object cp) {
			// Merging works only for clips equal by period, offset and type; the other clip's
			// files are appended after the existing ones.
			if(Equals(cp)) {
				ClipInProject clip2 = (ClipInProject)cp;
				for(int i = 0; i < clip2.Clips.Length; i++) {
					ClipAdd(clip2.Clips[i]);
				}
				return true;
			} else {
				return false;
			}
		}


		/// <summary>
		/// Метод устанавливает семантику времени периода видеоклипа
		/// </summary>
		/// <param name="Time">Текущее время</param>
		public void SetAbsTime(string Time) {
			// если период не указан то указываем его как 1
			string s = Time;
			int per = 0;
			int posp = Time.IndexOf('.');
			if(posp != -1) {
				s = Time.Substring(0, posp);
			}
			if(!s.Contains("_"))
				s = "1_" + s;

			// разбиваем на компоненты времени
			string[] split = s.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			if(split.Length == 2) {
				try {
					per = Convert.ToInt32(split[0]);
					// A period of 0 or less, or one that cannot be parsed, is treated as the first
					// period.
					per = per > 0 ? per - 1 : 0;
				} catch {
					per = 0;
				}
				string[] times = split[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
				int[] numbers = new int[times.Length];
				for(int i = 0; i < times.Length; i++) {
					numbers[i] = 0;
					// если встречаем нецифру то выходим из расчётов
					for(int j = 0; j < times[i].Length; j++) {
						if(times[i][j] < '0' || times[i][j] > '9') {
							break;
						} else {
							numbers[i] = numbers[i] * 10 + times[i][j] - '0';
						}
					}
				}
				switch(numbers.Length) {
				case 1:
					Array.Resize<int>(ref numbers, 3);
					numbers[2] = numbers[0];
					numbers[1] = 0;
					numbers[0] = per;
					break;
				case 2:
					Array.Resize<int>(ref numbers, 3);
					numbers[2] = numbers[1];
					numbers[1] = numbers[0];
					numbers[0] = per;
					break;
				case 3:
					break;
				// More than three parts gives a total of 0.
				default:
					numbers = new int[3];
					break;
				}
				this._Order = numbers[0] * 3600 + numbers[1] * 60 + numbers[2];
			} else {
				this._Order = 0;
			}
		}

		/// <summary>
		/// Метод устанавливает семантику времени открытия видео
		/// </summary>
		/// <param name="Time"></param>
		public void SetTime(string Time) {
			string tmp = Time;
			// проверяем о есть ли дробная часть
			int posp = Time.IndexOf('.');
			if(posp != -1) {
				tmp = Time.Substring(0, posp);
			}
			// тут происходит проверка на наличие номера периода
			if(!tmp.Contains("_"))
				tmp = "1_" + tmp;

			// разбиваем на компоненты времени
			string[] split = tmp.Replace('.', ':').Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			if(split.Length == 2) {

				try {
					this._Period = Convert.ToInt32(split[0]);
				} catch {
					this._Period = 0;
				}
				string[] times = split[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
				int[] numbers = new int[times.Length];
				for(int i = 0; i < times.Length; i++) {
					numbers[i] = 0;
					// если встречаем нецифру то выходим из расчётов
					for(int j = 0; j < times[i].Length; j++) {
						if(times[i][j] < '0' || times[i][j] > '9') {
							break;
						} else {
							numbers[i] = numbers[i] * 10 + times[i][j] - '0';
						}
					}
				}
				switch(numbers.Length) {
				case 1:
					this._Offset = numbers[0];
					break;
				case 2:
					this._Offset = numbers[0] * 60 + numbers[1];
					break;
				case 3:
					this._Offset = numbers[0] * 3600 + numbers[1] * 60 + numbers[2];
					break;
				default:
					this._Offset = 0;
					break;
				}
			} else {
				this._Period = 0;
				this._Offset = 0;
			}
		}

		/// <summary>
		/// Метод возвращает информацию о положении и продолжительности клипа
		/// </summary>
		/// <param name="WithTime">Указывать ли номер периода или нет</param>
		/// <returns>Строка с информацией</returns>
		public string GetTime(bool WithTime) {
			string ret = WithTime && Period > 0 ? string.Format("{0} п. ", this._Period) : "";
			// Shown as total minutes and seconds, so 3725 reads as "62:05"; the period prefix
			// appears only when it is positive.
			ret = string.Format("{2}{0:00}:{1:00}", this._Offset / 60, this._Offset % 60, ret);
			return ret;
		}

		/// <summary>
		/// Метод возвращает информацию о положении и продолжительности клипа
		/// </summary>
		/// <returns>Строка с информацией</returns>
		public string GetTime() {
			return GetTime(false);
		}

		/// <summary>
		/// Метод возвращает информацию о клипе
		/// </summary>
		/// <returns>Строка с информацией</returns>
		public override string ToString() {
			return this.GetTime(true) + " " + Title;
		}
		/// <summary>
		/// Переопределение сравнения клипов
		/// </summary>
		/// <param name="obj">Объект сравнения, который должен бать типа ClipInProject</param>
		/// <returns>Результат сравнения</returns>
		public override bool Equals(object obj) {
			if(!(obj is ClipInProject))
				return false;
			ClipInProject tmp = (ClipInProject)obj;
			// Equality ignores Title, Order and the clips. GetHashCode stays reference-based, so
			// hashed collections will not treat equal clips as one.
			return this.Period == tmp.Period && this.Offset == tmp.Offset && this.Type == tmp.Type;
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
