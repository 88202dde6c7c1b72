/*
 * Lets an entry be detached from its owner when removed.
 */
namespace @internal.@private
{
    internal interface IFSEntryHelper
    {
        void markAsDeleted();
    }
}
