/*
 * Minimal contract for entries stored and searched by full name.
 */
namespace BelleNex
{
    internal interface IFSEntry
    {
        string FullName { get; }

        bool Exists { get; }

        bool IsAlive { get; }
    }
}
