namespace BelleNex.Audio
{
	/// <summary>
	/// Управляет процессом обработки файла для выравнивания пиковой или среднеквадратичной громкости
	/// </summary>
	public enum ForceProcessing
	{ 
		/// <summary>
		/// Zero is the default value, so an unset ForceProcessing means checking by the
		/// normalization settings.
		/// </summary>
		eFP_None = 0x00000000, //будем проверять файл в соответствии с настройками нормализации
		eFP_Force = 0x00000001, //принудительно будем обрабатывать файл
		eFR_ForceError = 0x00000002, //При совпадении размера и даты не будем обрабатывать файл, помечая её как ошибочную
		/// <summary>
		/// Value 3 equals eFP_Force and eFR_ForceError combined, though it is listed as a separate
		/// mode.
		/// </summary>
		eFR_NoneRestart = 0x00000003, //Сброс и перезапуск
	}
}
