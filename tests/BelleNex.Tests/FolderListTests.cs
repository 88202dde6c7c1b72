/*
 * Runs the folder dialog's conflict check against one folder listed deep and one listed flat
 * inside the test's Root. Each candidate path is classified as new, already listed, inside a
 * deep-listed folder, or covering listed folders.
 */
using System.IO;
using Xunit;

namespace BelleNex.Tests
{
    public class FolderListTests : EngineTest
    {
        // The add-folder conflict checks the folder dialog runs before a folder is added.
        [Fact]
        public void CheckAddRefusesSameChildOfDeepAndParentOfListedFolders()
        {
            string deep = Dir(Path.Combine(Root, "deep")), flat = Dir(Path.Combine(Root, "flat"));
            string inDeep = Dir(Path.Combine(deep, "a")), inFlat = Dir(Path.Combine(flat, "b"));
            var deepFolder = AddFolder(deep, deep: true);
            AddFolder(flat, deep: false);
            ProcessingFolder conflict;

            // The same path as the deep folder is AlreadyExist, even when asked for flat, and the
            // conflict out-parameter returns that folder.
            Assert.Equal(AddFolderResult.AlreadyExist, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(deep), FolderProcessingMode.Flat, out conflict));
            Assert.Same(deepFolder, conflict);
            Assert.Equal(AddFolderResult.ParentExist, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(inDeep), FolderProcessingMode.Flat, out conflict));
            // A child of a flat-listed folder is new even when added deep. Root added deep would
            // cover both listed folders, so it is ChildExist, while Root added flat is new.
            Assert.Equal(AddFolderResult.NewFolder, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(inFlat), FolderProcessingMode.Deep, out conflict));
            Assert.Null(conflict);
            Assert.Equal(AddFolderResult.ChildExist, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(Root), FolderProcessingMode.Deep, out conflict));
            Assert.Equal(AddFolderResult.NewFolder, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(Root), FolderProcessingMode.Flat, out conflict));
            // A folder whose name only starts like a listed one is not inside it.
            Assert.Equal(AddFolderResult.NewFolder, FolderScaner.Instance.CheckAdd(FSPath.CreateFolderPath(Dir(deep + "er")), FolderProcessingMode.Flat, out conflict));
        }
    }
}
