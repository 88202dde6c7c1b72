/*
 * Loads and plays the storyboards of a static info layout in a title window. LoadCtrlsInternal
 * does three things in turn. It collects period names from text blocks, loads the numbered next
 * and next-idle storyboards up to the first missing index, and gathers the typed appearance
 * storyboards. Each loaded storyboard is added to the storyboard list it is given. The preview
 * methods begin or stop these storyboards on mainCanvas, composing a chosen typed appearance
 * storyboard with the plain one. ResetCtrlsInternal drops the typed choice and the stored next and
 * typed storyboards.
 */
namespace StaticInfoPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using StaticTablePlugin;
    using TitlePluginsInterfaces;

    /// <summary>
    /// Window of a static info layout. Besides the appearance, idle and disappearance storyboards,
    /// the layout holds one step for each further page: "NextStoryboard_{i}" and its idle
    /// "NextIdleStoryboard_{i}" (i from 0; both tagged with i). Typed appearance storyboards
    /// ("AppearanceStoryboard+type") and "Period_{name}" text blocks work as in the static table.
    /// </summary>
    public class StaticInfoWindow : TitleWindowBaseExt<TitleWindowStoryboardTypes>
    {
        /// <summary>
        /// Name patterns matched against the layout. For example, step 2 is looked up as
        /// NextStoryboard_2, and a resource AppearanceStoryboard+Fade gives the type key Fade.
        /// </summary>
        private static readonly string s_periodPrefix = "Period";
        private static readonly string s_nextStoryboard = "NextStoryboard_{0}";
        private static readonly string s_nextIdleStoryboard = "NextIdleStoryboard_{0}";
        private static readonly string s_appearanceStoryboard = "AppearanceStoryboard";
        private static readonly char[] s_appearanceSbNameSeparators = new char[] { '+' };

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _appearanceSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>(s_appearanceStoryboard, TitleWindowStoryboardTypes.AppearanceSb, true);

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _disappearanceSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>("DisappearanceStoryboard", TitleWindowStoryboardTypes.DisappearanceSb, true);

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _idleSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>("IdleStoryboard", TitleWindowStoryboardTypes.IdleSb, true);

        /// <summary>
        /// Holds only the next storyboards, in index order, so element i is step i; the idle ones
        /// go only to the base list.
        /// </summary>
        private readonly List<Storyboard> _nextSbs = new List<Storyboard>();
        private readonly Dictionary<string, Storyboard> _appearanceTypedSbs = new Dictionary<string, Storyboard>();
        private readonly List<string> _periodNames = new List<string>();
        /// <summary>
        /// The type key set by SetAppearanceSbType. Null or empty means the plain appearance
        /// storyboard plays alone.
        /// </summary>
        private string _appearanceSbType;

        public IList<string> PeriodNames => _periodNames;

        public bool HasNextSb => _nextSbs.Count > 0;

        public int NextSbCount => _nextSbs.Count;

        public void SetAppearanceSbType(string type)
        {
            _appearanceSbType = type;
        }

        private Storyboard GetAppearanceSbByType(string type)
        {
            Storyboard sb;
            // An empty or unknown type gives null, and the callers then use only the plain
            // storyboard.
            return !string.IsNullOrEmpty(type) && _appearanceTypedSbs.TryGetValue(type, out sb) ? sb : null;
        }

        public void StartPreviewAnimation()
        {
            Storyboard sbTyped = GetAppearanceSbByType(_appearanceSbType);
            // The typed storyboard begins first with Compose. The plain one then composes with it
            // or, without a typed one, replaces running animations. The final true makes both
            // controllable, so StopPreviewAnimation can stop them.
            sbTyped?.Begin(mainCanvas, HandoffBehavior.Compose, true);
            _appearanceSB.Sb?.Begin(mainCanvas, sbTyped == null ? HandoffBehavior.SnapshotAndReplace : HandoffBehavior.Compose, true);
        }

        public void StopPreviewAnimation()
        {
            // Stopped on the same canvas they were begun on, because controllable storyboards are
            // stopped per containing object.
            GetAppearanceSbByType(_appearanceSbType)?.Stop(mainCanvas);
            _appearanceSB.Sb?.Stop(mainCanvas);
            foreach (var sb in _nextSbs)
                sb.Stop(mainCanvas);
        }

        /// <summary>Plays the step to the page after page <paramref name="index"/> in the preview.</summary>
        public void StartPreviewNextStepAnimation(int index)
        {
            // A call from another thread is posted to the window control's dispatcher and runs
            // there later; this call returns at once.
            if (!_titleWndCtrl.Dispatcher.CheckAccess())
            {
                _titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { StartPreviewNextStepAnimation(index); }));
                return;
            }
            // An out-of-range index does nothing; for example, index 3 with next storyboards 0 to
            // 2.
            if (index >= 0 && index < _nextSbs.Count)
                _nextSbs[index].Begin(mainCanvas, HandoffBehavior.Compose, true);
        }

        protected override void FillRestrictedNames()
        {
            // Clears the restricted names and adds none.
            _restrictedNames.Clear();
        }

        protected override void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<TitleWindowStoryboardTypes>> storyboards)
        {
            _periodNames.Clear();
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(mainCanvas, t =>
            {
                // Splits into at most two parts at the first '_', so Period_Start_2 gives the name
                // Start_2. Names without '_', or with another prefix, are skipped.
                var parts = t.Name.Split(new[] { '_' }, 2);
                if (parts.Length == 2 && parts[0] == s_periodPrefix)
                    _periodNames.Add(parts[1]);
            });

            _nextSbs.Clear();
            // Loading ends at the first index whose next storyboard fails to load; with 0, 1 and 3
            // present, only 0 and 1 are loaded.
            for (int i = 0; ; ++i)
            {
                Storyboard nextSb, nextIdleSb;
                TimeSpan nextDuration, nextIdleDuration;
                if (!TitleWindowHelper.TryLoadStoryboardInternal(ctrl, string.Format(s_nextStoryboard, i), out nextSb, out nextDuration))
                    break;
                // The idle storyboard's load result is ignored. Its descriptor below is added
                // either way, with whatever the out values hold.
                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, string.Format(s_nextIdleStoryboard, i), out nextIdleSb, out nextIdleDuration);
                _nextSbs.Add(nextSb);
                // Both descriptors carry i, pairing each step with its idle storyboard.
                storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(string.Format(s_nextStoryboard, i), TitleWindowStoryboardTypes.NextSb, false, i) { Sb = nextSb, SbDuration = nextDuration });
                storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(string.Format(s_nextIdleStoryboard, i), TitleWindowStoryboardTypes.NextIdleSb, false, i) { Sb = nextIdleSb, SbDuration = nextIdleDuration });
            }

            _appearanceTypedSbs.Clear();
            // A key must contain AppearanceStoryboard, resolve to a Storyboard and hold a '+'. The
            // plain AppearanceStoryboard therefore never counts as typed.
            foreach (var sbName in ctrl.Resources.Keys.OfType<string>().Where(s => s.Contains(s_appearanceStoryboard)
                                                                              && ctrl.TryFindResource(s) is Storyboard
                                                                              && s.Split(s_appearanceSbNameSeparators, 2).Length == 2))
            {
                Storyboard sb;
                TimeSpan sbDuration;
                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, sbName, out sb, out sbDuration);
                // The type key is everything after the first '+'. Two names with the same suffix
                // overwrite each other in the dictionary, but both are added to the list.
                var key = sbName.Split(s_appearanceSbNameSeparators, 2)[1];
                _appearanceTypedSbs[key] = sb;
                storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(sbName, TitleWindowStoryboardTypes.Add, false, key) { SbDuration = sbDuration, Sb = sb });
            }
        }

        protected override void ResetCtrlsInternal()
        {
            // Period names are kept here; only the next load clears them.
            _appearanceSbType = null;
            _nextSbs.Clear();
            _appearanceTypedSbs.Clear();
        }
    }
}
