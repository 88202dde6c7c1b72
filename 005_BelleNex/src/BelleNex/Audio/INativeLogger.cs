/*
 * Declares a logging sink with plain, line, error and trace writes.
 */
namespace BelleNex.Audio
{
    public interface INativeLogger
    {
        void Write(string text);
        void WriteLine(string text);

        void LogWriteError(string text);
        void LogWriteTrace(string text);
    }
}
