namespace BelleNex.Audio
{
	/// <summary>
	/// Тип нормализации звука
	/// </summary>
	public enum SoundNormalizationMode
	{
		/// <summary>
		/// Среднее пиковое значение
		/// </summary>
		Max = 0,

		/// <summary>
		/// Среднеквадратичное
		/// </summary>
		Rms,

		/// <summary>
		/// ITU-R BS.1770-2,3
		/// </summary>
		BS1770_23,
	}
}
