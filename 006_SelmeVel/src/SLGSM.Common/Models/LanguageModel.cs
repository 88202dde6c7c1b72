namespace SLGSM.Common.Models
{
    /// <summary>
    /// Язык интерфейса
    /// </summary>
    public class LanguageModel
    {
        /// <summary>
        /// Название языка
        /// </summary>
        public string Name { get; set; }
    }
}
