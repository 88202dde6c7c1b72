/*
 * A table window that, when a XAML control is loaded, collects period names from TextBlocks named
 * "Period_<name>" and loads extra appearance storyboards whose resource keys carry a "+<type>"
 * suffix. The typed storyboards and their durations are kept in two dictionaries keyed by that
 * suffix and are filled and cleared together. For preview, a caller first picks a type with
 * SetAppearanceSbType; StartPreviewAnimation then plays the matching typed storyboard together
 * with the common appearance storyboard, and StopPreviewAnimation stops both. If no type is chosen
 * or the type is unknown, only the common storyboard plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TablesManagerNS;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    public class StaticTableWindow : TableWindowBase<TitleWindowStoryboardTypes>
    {
        private static readonly string s_periodPrefix = "Period";

        private static readonly string s_appearanceStoryboard = "AppearanceStoryboard";

        private static readonly string s_disappearanceStoryboard = "DisappearanceStoryboard";

        private static readonly string s_idleStoryboard = "IdleStoryboard";

        private static readonly string s_stepStoryboard = "StepStoryboard";

        /// <summary>
        /// A key such as "AppearanceStoryboard+Fade" splits, with a limit of two parts, into a type
        /// key of "Fade"; "AppearanceStoryboard+A+B" gives "A+B".
        /// </summary>
        private static readonly char[] s_appearanceSSbNameSeparators = new char[] { '+' };

        /// <summary>
        /// The common appearance storyboard; its duration is the fallback when no typed duration is
        /// found.
        /// </summary>
        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _appearanceSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>(s_appearanceStoryboard,
                TitleWindowStoryboardTypes.AppearanceSb, true);

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _disappearanceSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>(s_disappearanceStoryboard,
                TitleWindowStoryboardTypes.DisappearanceSb, true);

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _idleSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>(s_idleStoryboard, TitleWindowStoryboardTypes.IdleSb, true);

        private readonly StoryboardDesc<TitleWindowStoryboardTypes> _stepSB =
            new StoryboardDesc<TitleWindowStoryboardTypes>(s_stepStoryboard, TitleWindowStoryboardTypes.StepSb, true);

        /// <summary>
        /// Typed storyboards and their durations, keyed by the text after the '+'.
        /// </summary>
        private readonly Dictionary<string, Storyboard> _appearanceTypedSbs = new Dictionary<string, Storyboard>();
        private readonly Dictionary<string, TimeSpan> _appearanceTypedSbDurations = new Dictionary<string, TimeSpan>();

        private readonly List<string> _periodNames = new List<string>();

        public IList<string> PeriodNames => _periodNames;
        
        /// <summary>
        /// A name passes only if it contains "Period" and its part before the first '_' equals
        /// "Period", compared without regard to case. Example: "Period_Score_1" adds "Score_1",
        /// while "MyPeriod_X" adds nothing.
        /// </summary>
        private void EnumAllPeriodTextBlocks()
        {
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(mainCanvas, 
                (t) =>
                {
                    if (t != null && !String.IsNullOrEmpty(t.Name) && !_restrictedNames.Contains(t.Name))
                    {
                        if (t.Name.Contains(s_periodPrefix))
                        {
                            var parts = t.Name.Split(new []{'_'}, 2);
                            if (parts.Length == 2 && String.Compare(parts[0], s_periodPrefix, true) == 0)
                                _periodNames.Add(parts[1]);
                        }
                    }
                });
        }
        private void CheckAppearanceStoryboards(UserControl ctrl, List<AbsentElementDesc> absentElements)
        {
            // A key qualifies when it contains "AppearanceStoryboard", resolves to a Storyboard
            // and has a '+'; the plain common key has no '+' and is left out. The same filter is
            // used in LoadAppearanceStoryboards, so the storyboards that are checked match the
            // ones that are loaded.
            foreach (var sbName in ctrl.Resources.Keys.OfType<string>().Where((s) => s.Contains(s_appearanceStoryboard)
                                                                                && ctrl.TryFindResource(s) is Storyboard
                                                                                && s.Split(s_appearanceSSbNameSeparators, 2).Length == 2))
            {
                TitleWindowHelper.CheckStoryboardInternal(ctrl, sbName, absentElements);
            }
        }
        private void LoadAppearanceStoryboards(UserControl ctrl, List<StoryboardDesc<TitleWindowStoryboardTypes>> storyboards)
        {
            // Cleared first because Add throws on an existing key if the control is loaded again.
            _appearanceTypedSbDurations.Clear();
            _appearanceTypedSbs.Clear();
            foreach (var sbName in ctrl.Resources.Keys.OfType<string>().Where((s) => s.Contains(s_appearanceStoryboard)
                                                                                && ctrl.TryFindResource(s) is Storyboard
                                                                                && s.Split(s_appearanceSSbNameSeparators, 2).Length == 2))
            {
                Storyboard sb;
                TimeSpan sbDuration;
                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, sbName, out sb, out sbDuration);
                // The match is by Contains, so keys such as "XAppearanceStoryboard+Fade" and
                // "AppearanceStoryboard+Fade" both give "Fade", and the second Add throws.
                var key = sbName.Split(s_appearanceSSbNameSeparators, 2)[1];
                _appearanceTypedSbs.Add(key, sb);
                _appearanceTypedSbDurations.Add(key, sbDuration);
                // The typed storyboard is also added to the caller's list as an Add entry that
                // carries its type key, with its storyboard and duration already set.
                storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(sbName, TitleWindowStoryboardTypes.Add, 
                    false, key) { SbDuration = sbDuration, Sb = sb});
            }
        }
        private Storyboard GetAppearanceSbByType(string type)
        {
            // Returns null for an empty or unloaded type, and callers treat null as no typed
            // storyboard.
            if (String.IsNullOrEmpty(type)) return null;
            Storyboard sb;
            if (_appearanceTypedSbs.TryGetValue(type, out sb)) return sb;
            return null;
        }
        private TimeSpan GetAppearanceSbDurationByType(string type)
        {
            // Example: type "Fade" with no loaded storyboard returns the common appearance
            // duration.
            if (String.IsNullOrEmpty(type)) return _appearanceSB.SbDuration;
            TimeSpan sbDuration;
            if (_appearanceTypedSbDurations.TryGetValue(type, out sbDuration)) return sbDuration;
            return _appearanceSB.SbDuration;
        }

        private string _appearanceSbType;
        
        //методы доступа к анимациям пользовательского интерфейса
        public void SetAppearanceSbType(string type)
        {
            // Only stored here; it takes effect at the next start or stop of the preview.
            _appearanceSbType = type;
        }
        public void StartPreviewAnimation()
        {
            // The typed storyboard starts first with Compose, and the common one composes onto it;
            // without a typed storyboard the common one uses SnapshotAndReplace. Both begin as
            // controllable so that Stop can later halt them.
            Storyboard sbTyped = GetAppearanceSbByType(_appearanceSbType);
            sbTyped?.Begin(mainCanvas, HandoffBehavior.Compose, true);
            _appearanceSB.Sb?.Begin(mainCanvas, sbTyped == null ? HandoffBehavior.SnapshotAndReplace : HandoffBehavior.Compose, true);
        }
        public void StopPreviewAnimation()
        {
            // The typed storyboard is found from the current type, so change the type only after
            // stopping, or the one started earlier keeps running.
            Storyboard sbTyped = GetAppearanceSbByType(_appearanceSbType);
            sbTyped?.Stop(mainCanvas);
            _appearanceSB.Sb?.Stop(mainCanvas);
        }
        public void StartPreviewNextStepAnimation(int index)
        {
            // Calls from another thread are re-posted to the control's dispatcher without waiting,
            // and this call returns at once.
            if(!_titleWndCtrl.Dispatcher.CheckAccess())
            {
                _titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { StartPreviewNextStepAnimation(index); }));
                return;
            }
        }

        public void StartNextStepAnimation()
        {
            _stepSB.Sb?.Begin(mainCanvas);
        }

        protected override void CheckXamlInternal(UserControl ctrl, List<AbsentElementDesc> absentElements)
        {
            CheckAppearanceStoryboards(ctrl, absentElements);
        }

        protected override void FillRestrictedNames()
        {
            _restrictedNames.Clear();
        }

        /// <summary>
        /// Cell places load first; period names are cleared before enumerating so a reload does not
        /// duplicate them, and typed storyboards load last.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<TitleWindowStoryboardTypes>> storyboards)
        {
            LoadCellPlaces(ctrl);
            _periodNames.Clear();
            EnumAllPeriodTextBlocks();
            LoadAppearanceStoryboards(ctrl, storyboards);
        }

        /// <summary>
        /// Forgets the chosen type and the typed storyboards; period names are cleared at the next
        /// load instead.
        /// </summary>
        protected override void ResetCtrlsInternal()
        {
            _appearanceSbType = null;
            _appearanceTypedSbDurations.Clear();
            _appearanceTypedSbs.Clear();
        }

        protected override void SetAnimationFramesInternal(StoryboardState<TitleWindowStoryboardTypes>[] sbStates)
        {
        }

        protected override void SetAnimationFrameInternal(int index, StoryboardState<TitleWindowStoryboardTypes> sbState)
        {
            
        }

        protected override void OnSbTypeChangedInternal(int index)
        {
            
        }
    }
}
