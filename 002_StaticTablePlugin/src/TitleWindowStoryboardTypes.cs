namespace StaticTablePlugin
{
    public enum TitleWindowStoryboardTypes
    {
        Stopped,
        WaitSelection,
        AppearanceSb,
        DisappearanceSb,
        IdleSb,
        StepSb,
        /// <summary>
        /// Kind given to each typed appearance storyboard loaded from the layout.
        /// </summary>
        Add
    }
}
