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
        Add,
        /// <summary>
        /// Step to the next info page, and the idle of that page (static info plug-in).
        /// </summary>
        NextSb,
        NextIdleSb
    }
}
