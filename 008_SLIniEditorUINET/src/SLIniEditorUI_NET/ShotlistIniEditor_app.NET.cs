/*
 * Declares a numeric-editing contract with typed default, bounds and precision, and two UI
 * languages.
 */
namespace SLIniEditorUI_NET
{
    public interface INumEditable<T>
    {
        object Value { get; set; }

        T DefaultValue { get; }

        T Max { get; }

        T Min { get; }

        int Precision { get; }
    }

    public enum UILanguage
    {
        English = 0x409,
        Russian = 0x419
    }
}
