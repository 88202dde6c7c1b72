/*
 * Classifies SLGPIFace.Types values by direction and kind; AutoDetect counts as an input but as
 * neither a bool nor a command type.
 */
namespace DrateBex
{
    public static class GPITypeExtensions
    {
        public static bool IsInput(this SLGPIFace.Types type)
        { return type == SLGPIFace.Types.InputBool || type == SLGPIFace.Types.InputCommand || type == SLGPIFace.Types.AutoDetect; }

        public static bool IsBool(this SLGPIFace.Types type)
        { return type == SLGPIFace.Types.InputBool || type == SLGPIFace.Types.OutputBool; }
        
        public static bool IsCommand(this SLGPIFace.Types type)
        { return type == SLGPIFace.Types.InputCommand || type == SLGPIFace.Types.OutputCommand; }
        
        public static bool IsAutodetect(this SLGPIFace.Types type)
        { return type == SLGPIFace.Types.AutoDetect; }
    }
}
