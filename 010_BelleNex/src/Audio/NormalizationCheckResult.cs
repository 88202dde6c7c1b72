namespace BelleNex.Audio
{
	/// <summary>
	/// Указывает нужна ли нормализация
	/// </summary>
	public enum NormalizationCheckResult
	{
		/// <summary>
		/// Нужна
		/// </summary>
		eNCR_Need,

		/// <summary>
		/// Не нужна
		/// </summary>
		eNCR_NoNeed,

		/// <summary>
		/// При ошибке не нужна
		/// </summary>
		eNCR_NoNeedOnError,
	}
}
