/*
 * Callback for when a numbered thread's step storyboard changes type or reaches its last frame.
 */
namespace StaticTablePlugin
{
    interface IStoryboardChangingCallback
    {
        void OnStoryboardTypeChanging(int threadNum, StepStoryboardDesc storyboard);
        void OnStoryboardLastFrame(int threadNum, StepStoryboardDesc storyboard);
    }
}
