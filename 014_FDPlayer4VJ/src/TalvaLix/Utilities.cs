/*
 * Delegate types for void callbacks taking one object or string.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace TalvaLix
{
    public delegate void VoidObjectDelegate(object value);
    public delegate void VoidStringDelegate(string value);
}
