/*
 * Drives a WPF score overlay loaded from XAML. It checks a XAML file for its required elements,
 * binds named TextBlocks, Images and Storyboards when a control is loaded, and clears them on
 * reset. Score, timer and penalty setters may be called from any thread and post their writes to
 * the control's dispatcher. Animation is driven by frames: callers pass a set of storyboard types
 * and a frame number, and the window begins the matching storyboards paused and seeks them frame
 * by frame, playing out the old set before switching. A second, independent channel does the same
 * for a last-player panel, and TitleWindowChangingParam keeps the last values written so identical
 * updates can be skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using TablesManagerNS;
using TitlePluginsInterfaces;

namespace GoalTitlePluginNS
{
    class GoalTitleWindow2 : TitleWindowBase
    {
        #region Types

        #region Properties

        /// <summary>
        /// Each duration is filled by LoadCtrlsInternal from its storyboard and stays zero until
        /// then. Where one field serves a team-1/team-2 pair or group, only the team-1 storyboard's
        /// length is stored, because the other loads write into a discarded local. Both teams'
        /// animations are then framed by that one value.
        /// </summary>
        public TimeSpan AddTimeAppearanceSbDuration { get { return _addTimeAppearanceSbDuration; } }
        public TimeSpan AddTimeDisappearanceSbDuration { get { return _addTimeDisappearanceSbDuration; } }
        public TimeSpan DisappearanceDeleteTeamSbDuration { get { return _disappearanceDeleteTeamSbDuration; } }
        public TimeSpan TeamDeleteSbDuration { get { return _teamDeleteSbDuration; } }
        public TimeSpan DeleteTeamToTeamSbDuration { get { return _deleteTeamToTeamSbDuration; } }
        public TimeSpan FullStrengthSbDuration { get { return _fullStrengthSbDuration; } }
        public TimeSpan AppearanceSbDuration { get { return _appearanceSbDuration; } }
        public TimeSpan DisappearanceSbDuration { get { return _disappearanceSbDuration; } }
        public TimeSpan IdleSbDuration { get { return _idleSbDuration; } }
        public TimeSpan Goal1SbDuration { get { return _goal1SbDuration; } }
        public TimeSpan Goal2SbDuration { get { return _goal2SbDuration; } }
        public TimeSpan TeamEmptyNetAppearanceDuration { get { return _teamEmptyNetAppearanceDuration; } }
        public TimeSpan TeamEmptyNetDisappearanceDuration { get { return _teamEmptyNetDisappearanceDuration; } }
        public TimeSpan TeamDelayedPenaltyAppearanceDuration { get { return _teamDelayedPenaltyAppearanceDuration; } }
        public TimeSpan TeamDelayedPenaltyDisappearanceDuration { get { return _teamDelayedPenaltyDisappearanceDuration; } }
        #endregion

        /// <summary>
        /// Returns the names collected for one team/penalty slot. The entry is null until
        /// InitPenaltyPlayerCtrlNames runs for that slot during LoadCtrlsInternal, and
        /// UpdatePlayerPenaltyInfo checks for that. Both indexes are zero-based and must be 0 or 1,
        /// the bounds of the 2x2 array.
        /// </summary>
        private List<string> PenaltyPlayerCtrlNames(int teamIndex, int penaltyIndex)
        {
            return _penaltyPlayerCtrlNames[teamIndex, penaltyIndex];
        }

        /// <summary>
        /// Replaces the slot with a fresh empty list, so a reload drops the names gathered from the
        /// previous XAML before the prefix walk refills it.
        /// </summary>
        private void InitPenaltyPlayerCtrlNames(int teamIndex, int penaltyIndex)
        {
            _penaltyPlayerCtrlNames[teamIndex, penaltyIndex] = new List<string>();
        }

        /// <summary>
        /// Filled by LoadCtrlsInternal from TextBlocks named Period_&lt;suffix&gt;, with each entry
        /// being the part after the first underscore. The same list object is cleared and refilled
        /// on every load, so holders of this reference see the new contents rather than a new list.
        /// </summary>
        public List<string> PeriodNames
        {
            get { return _periodNames; }
        }

        /// <summary>
        /// The getter reports the last value applied to the TextBlock, not the last value set. Off
        /// the UI thread the write is queued with BeginInvoke and the setter returns at once, so a
        /// read straight after a set can still see the old score.
        /// </summary>
        public string Team1Goals 
        { 
            get { return _changingParams.Team1Goals; }
            set 
            {
                // With no loaded control there is no dispatcher to post to, so the value is
                // dropped and not stored.
                if (m_titleWndCtrl == null)
                    return;

                // Comparing here avoids queuing a dispatcher call for an unchanged score.
                // SetTeam1Goals repeats the check because several queued calls may run in order
                // after the stored value has already moved on.
                if (value != _changingParams.Team1Goals)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.SetTeam1Goals(value); }));
                    else
                        SetTeam1Goals(value);
                }
            } 
        }

        /// <summary>
        /// Runs on the UI thread. The stored value changes only together with the TextBlock, so if
        /// the score TextBlock is absent the stored value never changes and each later set with a
        /// new value queues another call. The argument is cast with as, so a non-string gives null.
        /// </summary>
        private void SetTeam1Goals(object val)
        {
            string team1Goals = val as string;
            if (team1Goals != _changingParams.Team1Goals) 
            {
                if (this.team1Goals != null)
                {
                    this.team1Goals.Text = team1Goals;
                    _changingParams.Team1Goals = team1Goals;
                }
            }
        }

        /// <summary>
        /// Same pattern as Team1Goals for the second team: the getter returns the last applied
        /// value, and sets from other threads are queued and applied later.
        /// </summary>
        public string Team2Goals 
        { 
            get { return _changingParams.Team2Goals; }
            set 
            {
                if (m_titleWndCtrl == null)
                    return;

                if (value != _changingParams.Team2Goals)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.SetTeam2Goals(value); }));
                    else
                        SetTeam2Goals(value);
                }
            } 
        }

        /// <summary>
        /// Mirrors SetTeam1Goals. Assigning the stored value also moves the old one into
        /// PrevTeam2Goals inside TitleWindowChangingParam.
        /// </summary>
        private void SetTeam2Goals(object val)
        {
            string team2Goals = val as string;
            if (team2Goals != _changingParams.Team2Goals)
            {
                if (this.team2Goals != null)
                {
                    this.team2Goals.Text = team2Goals;
                    _changingParams.Team2Goals = team2Goals;
                }
            }
        }

        /// <summary>
        /// Write-only. Unlike the goal setters, this one keeps no stored copy and does no change
        /// check, so every set writes the TextBlock: directly when already on the UI thread,
        /// through a queued BeginInvoke otherwise. The field's null check runs on the calling
        /// thread before the call is queued.
        /// </summary>
        public string Team1Delete1Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1Delete1 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team1Delete1.Text = value; }));
                    else
                        this.team1Delete1.Text = value;
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern as Team1Delete1Time, writing the team1Delete2 TextBlock.
        /// </summary>
        public string Team1Delete2Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1Delete2 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team1Delete2.Text = value; }));
                    else
                        this.team1Delete2.Text = value;
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern as Team1Delete1Time, writing the team2Delete1 TextBlock.
        /// </summary>
        public string Team2Delete1Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2Delete1 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team2Delete1.Text = value; }));
                    else
                        this.team2Delete1.Text = value;
                }
            }
        }

        /// <summary>
        /// Same dispatch pattern as Team1Delete1Time, writing the team2Delete2 TextBlock.
        /// </summary>
        public string Team2Delete2Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2Delete2 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team2Delete2.Text = value; }));
                    else
                        this.team2Delete2.Text = value;
                }
            }
        }

        /// <summary>
        /// Shows the player held by one penalty slot. The slot's player number is recorded before
        /// any other check, so a repeat call with the same number returns at once, even if nothing
        /// could be shown the first time. Otherwise each control collected for the slot gets the
        /// text, image and image brush for the matching key of that player, or empty values when
        /// the player is unknown.
        /// </summary>
        public void UpdatePlayerPenaltyInfo(int teamIndex, int penaltyIndex, int playerNumber, Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers)
        {
            // LoadCtrlsInternal seeds every slot with -1, so after a load the first call for a
            // slot passes this check for any number other than -1.
            if (_changingParams.GetPenaltyId(teamIndex, penaltyIndex) == playerNumber)
                return;
            
            _changingParams.SetPenaltyId(teamIndex, penaltyIndex, playerNumber);

            List<string> playerCtrlNames = PenaltyPlayerCtrlNames(teamIndex, penaltyIndex);
            if (playerCtrlNames == null ||
                playerCtrlNames.Count == 0 ||
                allPlayers == null)
                return;

            List<TablesManager.PlayerDesc> players;
            
            // The roster is keyed by the zero-based team index as text, so team 0 looks up "0". A
            // missing team returns here and leaves the controls with their previous contents.
            if (!allPlayers.TryGetValue(teamIndex.ToString(), out players))
                return;

            // Player numbers are compared as strings, so a roster entry "07" would not match
            // number 7. Find returns null when no one matches, and the controls are then cleared
            // below.
            TablesManager.PlayerDesc player = players.Find(x => x.Number == playerNumber.ToString());

            // Control names start with the formatted prefix, so its length marks where the data
            // key begins. For example, team 0 and penalty 1 give "Team_1_Delete_2_" (16
            // characters), and a control named "Team_1_Delete_2_Number" yields the key "Number".
            int prefixLength = string.Format(s_teamDeletePrefix, teamIndex + 1, penaltyIndex + 1).Length;
            foreach (string ctrlName in playerCtrlNames)
            {
                string substr = ctrlName.Substring(prefixLength);

                string text;
                string imagePath;

                if (player != null)
                {
                    // A control suffix with no matching key in the player's dictionary is
                    // cleared like an unknown player.
                    if (player.KeyValueDict.TryGetValue(substr, out text))
                    {
                        // The same looked-up value is used as the TextBlock text and, resolved
                        // through the plugin's GetFullPath, as the source for an image and an
                        // image brush of that name.
                        imagePath = _titlePlugin.GetFullPath(text);
                    }
                    else
                    {
                        text = "";
                        imagePath = "";
                    }
                }
                else
                {
                    text = "";
                    imagePath = "";
                }

                // All three setters are called with the same name for each collected control. The
                // collection step keeps only names, not whether each one was found as a TextBlock
                // or an Image.
                SetTextBlockText(ctrlName, text);
                SetImage(ctrlName, imagePath);
                SetImageBrush(ctrlName, imagePath);
            }
        }

        /// <summary>
        /// Only stores the name. The shots TextBlocks are looked up from this name in
        /// LoadCtrlsInternal, so it must be set before the controls load to take effect.
        /// </summary>
        public void SetShotsOnGoalName(string name)
        {
            _changingParams.ShotsOnGoalName = name;
        }

        /// <summary>
        /// Unlike the goal setters, the new count is stored before the dispatch, so a repeat call
        /// with the same value is skipped even while the UI update is still queued. Nothing is
        /// stored or shown while no control is loaded, and teamIndex must be 0 or 1.
        /// </summary>
        public void SetShotsOnGoal(int teamIndex, int value)
        {
            if (m_titleWndCtrl != null)
            {
                if (value != _changingParams.GetShotsOnGoal(teamIndex))
                {
                    _changingParams.SetShotsOnGoal(teamIndex, value);

                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.SetShotsOnGoalLocal(teamIndex, value); }));
                    else
                        SetShotsOnGoalLocal(teamIndex, value);
                }
            }
        }

        /// <summary>
        /// A shotsOnGoal entry is null when ShotsOnGoalName was empty at load time or no TextBlock
        /// named Team_&lt;n&gt;_&lt;name&gt; exists. In that case the count is kept but not shown.
        /// </summary>
        private void SetShotsOnGoalLocal(int teamIndex, int value)
        {
            if (shotsOnGoal[teamIndex] != null)
            {
                shotsOnGoal[teamIndex].Text = value.ToString();
            }
        }

        /// <summary>
        /// Writes to whichever TextBlock LoadCtrlsInternal bound: TimerBlock or, failing that,
        /// Timer. Like the other timer setters it has no change check, so every set touches the UI.
        /// </summary>
        public string PeriodTimer 
        { 
            set 
            { 
                if (m_titleWndCtrl != null && timerBlock != null) 
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.timerBlock.Text = value; }));
                    else
                        this.timerBlock.Text = value; 
                }
            } 
        }

        /// <summary>
        /// TimerMM and TimerSS each write their own TextBlock. The caller supplies the already
        /// formatted minute and second text.
        /// </summary>
        public string TimerMM
        {
            set
            {
                if (m_titleWndCtrl != null && timerMM != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.timerMM.Text = value; }));
                    else
                        this.timerMM.Text = value;
                }
            }
        }
        
        public string TimerSS
        {
            set
            {
                if (m_titleWndCtrl != null && timerSS != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.timerSS.Text = value; }));
                    else
                        this.timerSS.Text = value;
                }
            }
        }

        /// <summary>
        /// The maxAdditionTime field is null when the layout has no MaxAddTime TextBlock, and this
        /// setter then does nothing.
        /// </summary>
        public string MaxAdditionTime
        {
            set
            {
                if (m_titleWndCtrl != null && maxAdditionTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.maxAdditionTime.Text = value; }));
                    else
                        this.maxAdditionTime.Text = value;
                }
            }
        }

        public string AdditionTime
        {
            set
            {
                if (m_titleWndCtrl != null && additionTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.additionTime.Text = value; }));
                    else
                        this.additionTime.Text = value;
                }
            }
        }

        public string PeriodNum
        {
            set
            {
                if (m_titleWndCtrl != null && periodNum != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.periodNum.Text = value; }));
                    else
                        this.periodNum.Text = value;
                }
            }
        }
        
        /// <summary>
        /// Targets the TextBlock named Time, as bound from s_localTime.
        /// </summary>
        public string LocalTime
        {
            set
            {
                if (m_titleWndCtrl != null && localTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.localTime.Text = value; }));
                    else
                        this.localTime.Text = value;
                }
            }
        }

        public string NonStopTimer
        {
            set
            {
                if (m_titleWndCtrl != null && nonStopTimer != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.nonStopTimer.Text = value; }));
                    else
                        this.nonStopTimer.Text = value;
                }
            }
        }

        /// <summary>
        /// Team1PenDesc and Team2PenDesc follow the same pattern as the Delete time setters and
        /// return early when no control is loaded.
        /// </summary>
        public string Team1PenDesc
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1PenDesc != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team1PenDesc.Text = value; }));
                    else
                        this.team1PenDesc.Text = value;
                }
            }
        }

        public string Team2PenDesc
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2PenDesc != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => { this.team2PenDesc.Text = value; }));
                    else
                        this.team2PenDesc.Text = value;
                }
            }
        }
        #endregion
        #region Fields

        /// <summary>
        /// Holds the last values pushed to the UI so setters can skip identical updates. One
        /// instance lives as long as the window and is kept across control reloads;
        /// LoadCtrlsInternal resets only its penalty ids.
        /// </summary>
        public class TitleWindowChangingParam
        {
            private int m_team1GoalChangedShot = 0;
            private int m_team2GoalChangedShot = 0;
            public int Team1GoalChangedShot 
            { 
                get { return m_team1GoalChangedShot;} 
                set { m_team1GoalChangedShot = value; }
            }
            public int Team2GoalChangedShot
            {
                get { return m_team2GoalChangedShot; }
                set { m_team2GoalChangedShot = value; }
            }

            /// <summary>
            /// PrevTeam1Goals starts as "0", but the first assignment to Team1Goals copies the
            /// current value, initially null, into it. From then on it holds the value from before
            /// the latest assignment: setting "1" then "2" leaves it at "1".
            /// </summary>
            private string m_prevTeam1Goals = "0";
            private string m_team1Goals;
            public string Team1Goals
            {
                get { return m_team1Goals; }
                set 
                { 
                    m_prevTeam1Goals = m_team1Goals;
                    m_team1Goals = value; 
                }
            }
            
            /// <summary>
            /// Same two-step history for the second team's score.
            /// </summary>
            private string m_prevTeam2Goals = "0";
            private string m_team2Goals;
            public string Team2Goals
            {
                get { return m_team2Goals; }
                set 
                {
                    m_prevTeam2Goals = m_team2Goals;
                    m_team2Goals = value; 
                }
            }

            public string PrevTeam1Goals
            {
                get { return m_prevTeam1Goals; }
            }

            public string PrevTeam2Goals
            {
                get { return m_prevTeam2Goals; }
            }

            /// <summary>
            /// All zeros until LoadCtrlsInternal writes -1 to every slot. Indexes outside 0..1
            /// throw IndexOutOfRangeException.
            /// </summary>
            private int[,] m_penaltyId = new int[2,2]; // Player Number for every penalty of every Team
            public int GetPenaltyId(int teamIndex, int penaltyIndex)
            {
                return m_penaltyId[teamIndex, penaltyIndex];
            }
            public void SetPenaltyId(int teamIndex, int penaltyIndex, int value)
            {
                m_penaltyId[teamIndex, penaltyIndex] = value;
            }

            /// <summary>
            /// An empty name means no shots TextBlocks are looked up at load. Counts start at 0, so
            /// a first SetShotsOnGoal with 0 is skipped as unchanged.
            /// </summary>
            private string m_shots_on_goal_name = "";
            private int[] m_shots_on_goal = new int[2];
            public string ShotsOnGoalName
            {
                get { return m_shots_on_goal_name; }
                set { m_shots_on_goal_name = value; }
            }
            public int GetShotsOnGoal(int teamIndex)
            {
                return m_shots_on_goal[teamIndex];
            }
            public void SetShotsOnGoal(int teamIndex, int value)
            {
                m_shots_on_goal[teamIndex] = value;
            }

        }

        /// <summary>
        /// Filled through out parameters in LoadCtrlsInternal, and each stays zero until then. They
        /// are read by the duration properties and by GetStoryboardDuration and
        /// GetStoryboardDuration4LP.
        /// </summary>
        private TimeSpan _addTimeAppearanceSbDuration;
        private TimeSpan _addTimeDisappearanceSbDuration;
        private TimeSpan _disappearanceDeleteTeamSbDuration;
        private TimeSpan _teamDeleteSbDuration;
        private TimeSpan _deleteTeamToTeamSbDuration;
        private TimeSpan _fullStrengthSbDuration;
        private TimeSpan _appearanceSbDuration;
        private TimeSpan _disappearanceSbDuration;
        private TimeSpan _idleSbDuration;
        private TimeSpan _goal1SbDuration;
        private TimeSpan _goal2SbDuration;
        private TimeSpan _teamEmptyNetAppearanceDuration;
        private TimeSpan _teamEmptyNetDisappearanceDuration;
        private TimeSpan _teamDelayedPenaltyAppearanceDuration;
        private TimeSpan _teamDelayedPenaltyDisappearanceDuration;
        private TimeSpan _lastScoreSbDuration;
        private TimeSpan _lastFoulSbDuration;
        private TimeSpan _lastIdleSbDuration;
        private TimeSpan _nonStopPlayAppearanceSbDuration;
        private TimeSpan _nonStopPlayDisappearanceDuration;

        /// <summary>
        /// Bound by name in LoadCtrlsInternal. Any of them may be null when the layout lacks that
        /// element, and the setters check for that before writing.
        /// </summary>
        private TextBlock team1Goals;
        private TextBlock team2Goals;
        private TextBlock periodNum;
        private TextBlock timerBlock;
        private TextBlock timerMM;
        private TextBlock timerSS;
        private TextBlock maxAdditionTime;
        private TextBlock additionTime;
        private TextBlock localTime;
        private TextBlock nonStopTimer;
        private TextBlock team1Delete1;
        private TextBlock team1Delete2;
        private TextBlock team2Delete1;
        private TextBlock team2Delete2;
        private TextBlock team1PenDesc;
        private TextBlock team2PenDesc;

        /// <summary>
        /// Bound by LoadCtrlsInternal through TitleWindowHelper. SetAnimationFrame and
        /// SetAnimationFrame4LP map storyboard types onto these fields, and the seek calls skip any
        /// that are null.
        /// </summary>
        private Storyboard appearanceSB;
        private Storyboard disappearanceSB;
        private Storyboard goal1TeamSB;
        private Storyboard goal2TeamSB;
        private Storyboard idleSB;
        private Storyboard addTimeAppearanceSB;
        private Storyboard addTimeDisappearanceSB;
        private Storyboard delete1Team1SB;
        private Storyboard delete1Team2SB;
        private Storyboard delete2Team1SB;
        private Storyboard delete2Team2SB;
        private Storyboard disappearanceDelete1Team1SB;
        private Storyboard disappearanceDelete1Team2SB;
        private Storyboard disappearanceDelete2Team1SB;
        private Storyboard disappearanceDelete2Team2SB;
        private Storyboard deleteTeam1toTeam2SB;
        private Storyboard deleteTeam2toTeam1SB;
        private Storyboard fullStrengthTeam1SB;
        private Storyboard fullStrengthTeam2SB;
        private Storyboard Team1EmptyNetAppearanceSb;
        private Storyboard Team2EmptyNetAppearanceSb;
        private Storyboard Team1EmptyNetDisappearanceSb;
        private Storyboard Team2EmptyNetDisappearanceSb;
        private Storyboard Team1DelayedPenaltyAppearanceSb;
        private Storyboard Team2DelayedPenaltyAppearanceSb;
        private Storyboard Team1DelayedPenaltyDisappearanceSb;
        private Storyboard Team2DelayedPenaltyDisappearanceSb;
        private Storyboard lastScoreSB;
        private Storyboard lastFoulSB;
        private Storyboard lastIdleSB;
        private Storyboard NonStopPlayAppearanceSb;
        private Storyboard NonStopPlayDisappearanceSb;

        private GoalTitlePlugin _titlePlugin;

        private readonly TitleWindowChangingParam _changingParams = new TitleWindowChangingParam();

        /// <summary>
        /// The active set of storyboard types and the storyboards bound to them, matched index for
        /// index. Both start with one slot holding the enum's default value and no storyboard, and
        /// are reallocated only when the number of requested types changes.
        /// </summary>
        private TitleWindowStoryboardTypes[] _currSbTypes = new TitleWindowStoryboardTypes[1];
        private Storyboard[] _currSB = new Storyboard[1];

        /// <summary>
        /// The team and player shown on the last-player panel. They are -1 until
        /// SetLastPlayerParams first runs, so IsAnotherLastPlayer returns true for any pair other
        /// than (-1, -1) before then.
        /// </summary>
        private int _teamId4LP = -1;
        private int _playerId4LP = -1;

        /// <summary>
        /// Indexed by zero-based team. Filled only when ShotsOnGoalName is non-empty at load.
        /// </summary>
        private TextBlock[] shotsOnGoal = new TextBlock[2];

        /// <summary>
        /// Each list holds the TextBlock and Image names that start with
        /// Team_&lt;team&gt;_Delete_&lt;penalty&gt;_, gathered at load.
        /// </summary>
        private List<string>[,] _penaltyPlayerCtrlNames = new List<string>[2, 2]; // 2 teams x 2 penalties

        private readonly List<string> _periodNames = new List<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the plugin for resolving image paths in UpdatePlayerPenaltyInfo and
        /// SetLastPlayerParams. Controls are bound later, in LoadCtrlsInternal.
        /// </summary>
        public GoalTitleWindow2(GoalTitlePlugin plugin)
        {
            _titlePlugin = plugin;
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Walks the visual tree depth-first and collects period names from named TextBlocks that
        /// are not in _restrictedNames. A name must contain "Period" (case-sensitive) and split at
        /// its first underscore into a first part equal to "Period" ignoring case. "Period_1_Half"
        /// adds "1_Half", while "PeriodNum" and "period_X" are rejected.
        /// </summary>
        private void EnumAllPeriodsTextBlocks(DependencyObject obj)
        {
            if (obj == null)
                return;

            var chars = new char[] { '_' };

            int childCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childCount; i++)
            {
                var childElement = VisualTreeHelper.GetChild(obj, i);
                if (childElement != null)
                {
                    TextBlock tb = childElement as TextBlock;
                    if ((tb != null) && !string.IsNullOrEmpty(tb.Name))
                    {
                        if (!_restrictedNames.Contains(tb.Name))
                        {
                            if (tb.Name.Contains(s_periodPrefix))
                            {
                                // A split count of 2 keeps any later underscores in the suffix. A
                                // name with no underscore gives one part and is ignored.
                                var arr = tb.Name.Split(chars, 2);
                                if (arr.Length == 2)
                                {
                                    if (string.Compare(arr[0], s_periodPrefix, true) == 0)
                                    {
                                        _periodNames.Add(arr[1]);
                                    }
                                }
                            }
                        }
                    }
                    // Recursion continues under matched and unmatched elements alike, so nested
                    // TextBlocks are found at any depth. Duplicate names are not filtered.
                    EnumAllPeriodsTextBlocks(childElement);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list, in visual-tree order, the names of TextBlocks and Images
        /// that start with sPrefix and are not restricted. The test is a plain StartsWith, so with
        /// prefix "Team_1_Delete_1_" the name "Team_1_Delete1" does not match, since it has no
        /// underscore after Delete.
        /// </summary>
        private void EnumAllTextBlocksWithPrefix(DependencyObject obj, string sPrefix, List<string> sTextBoxName)
        {
            if (obj == null)
                return;

            int childCount = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < childCount; i++)
            {
                var childElement = VisualTreeHelper.GetChild(obj, i);
                if (childElement != null)
                {
                    TextBlock tb = childElement as TextBlock;
                    if ((tb != null) && !string.IsNullOrEmpty(tb.Name))
                    {
                        if (!_restrictedNames.Contains(tb.Name))
                        {
                            if (tb.Name.StartsWith(sPrefix))
                            {
                                sTextBoxName.Add(tb.Name);
                            }
                        }
                    }
                    Image img = childElement as Image;
                    if ((img != null) && !string.IsNullOrEmpty(img.Name))
                    {
                        if (!_restrictedNames.Contains(img.Name))
                        {
                            if (img.Name.StartsWith(sPrefix))
                            {
                                sTextBoxName.Add(img.Name);
                            }
                        }
                    }
                    EnumAllTextBlocksWithPrefix(childElement, sPrefix, sTextBoxName);
                }
            }
        }

        /// <summary>
        /// Plays the outgoing storyboards to their end and then stops them. Each one is sought
        /// frame by frame from the shared current frame up to its rounded length in frames. It
        /// reads _currSbTypes and _currSB, so it must run before SetAnimationFrame overwrites them.
        /// With a 1000 ms storyboard and a 40 ms frame that is 25 frames, so from frame 10 it seeks
        /// frames 10 through 25.
        /// </summary>
        private void OnSbTypeChanged()
        {
            for (int i = 0; i < _currSbTypes.Length; ++i)
            {
                // Adding 0.499 before truncating rounds to the nearest frame, with exact halves
                // rounding down. With a 40 ms frame, 1010 ms gives 25.25 and so 25; 1030 ms gives
                // 25.75 and so 26; 1020 ms gives 25.5 and so 25.
                var durationInFrames = (int)(GetStoryboardDuration(_currSbTypes[i]).TotalMilliseconds / Constants.s_frameDuration + 0.499);
                for (int frameIndex = _currSBFrame; frameIndex <= durationInFrames; ++frameIndex)
                {
                    _currSB[i]?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(frameIndex * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                }

                _currSB[i]?.Stop();
            }
        }

        /// <summary>
        /// Reports whether the requested types match the active set position by position. A
        /// different length counts as a change even when the overlapping entries match.
        /// </summary>
        private bool IsSbTypesEquals(TitleWindowStoryboardTypes[] currSbTypes, TitleWindowStoryboardTypes[] sbTypes)
        {
            if (currSbTypes.Length != sbTypes.Length)
            {
                return false;
            }

            for (int i = 0; i < sbTypes.Length; ++i)
            {
                if (sbTypes[i] != _currSbTypes[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Renders one frame of a set of storyboards that run together. When the requested types
        /// differ from the active set, the old set is played out and stopped, each slot is rebound,
        /// and each new storyboard is begun controllable and paused on mainCanvas. Every slot is
        /// then sought from frame 0 up to frameNum, so earlier frames are repeated on each call
        /// even when the set is unchanged.
        /// </summary>
        public void SetAnimationFrame(TitleWindowStoryboardTypes[] sbTypes, int frameNum)
        {
            if (!IsSbTypesEquals(_currSbTypes, sbTypes))
            {
                // Must come before _currSbTypes is overwritten below, because it finishes the
                // storyboards still recorded there.
                OnSbTypeChanged();

                // The arrays are reused when the count is unchanged, and the loop below reassigns
                // every slot.
                if (_currSbTypes.Length != sbTypes.Length)
                {
                    _currSbTypes = new TitleWindowStoryboardTypes[sbTypes.Length];
                    _currSB = new Storyboard[sbTypes.Length];
                }

                for (int i = 0; i < _currSbTypes.Length; ++i)
                {
                    // With SnapshotAndReplace a new storyboard replaces animations already running
                    // on the same properties. The disappearance-type cases below switch to
                    // Compose, which appends the new animations to the existing ones instead.
                    var handoffBehavior = HandoffBehavior.SnapshotAndReplace;
                    _currSbTypes[i] = sbTypes[i];
                    switch (sbTypes[i])
                    {
                        case TitleWindowStoryboardTypes.AppearanceSb:
                            _currSB[i] = appearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceSb:
                            _currSB[i] = disappearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.AddTimeAppearance:
                            _currSB[i] = addTimeAppearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.AddTimeDisappearance:
                            _currSB[i] = addTimeDisappearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.Goal1Sb:
                            _currSB[i] = goal1TeamSB;
                            break;
                        case TitleWindowStoryboardTypes.Goal2Sb:
                            _currSB[i] = goal2TeamSB;
                            break;
                        case TitleWindowStoryboardTypes.IdleSb:
                            _currSB[i] = idleSB;
                            break;

                        case TitleWindowStoryboardTypes.Delete1Team1:
                            _currSB[i] = delete1Team1SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete1Team2:
                            _currSB[i] = delete1Team2SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete2Team1:
                            _currSB[i] = delete2Team1SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete2Team2:
                            _currSB[i] = delete2Team2SB;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete1Team1:
                            _currSB[i] = disappearanceDelete1Team1SB;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete1Team2:
                            _currSB[i] = disappearanceDelete1Team2SB;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete2Team1:
                            _currSB[i] = disappearanceDelete2Team1SB;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete2Team2:
                            _currSB[i] = disappearanceDelete2Team2SB;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;

                        case TitleWindowStoryboardTypes.DeleteTeam1toTeam2:
                            _currSB[i] = deleteTeam1toTeam2SB;
                            break;
                        case TitleWindowStoryboardTypes.DeleteTeam2toTeam1:
                            _currSB[i] = deleteTeam2toTeam1SB;
                            break;

                        case TitleWindowStoryboardTypes.FullStrengthTeam1:
                            _currSB[i] = fullStrengthTeam1SB;
                            break;
                        case TitleWindowStoryboardTypes.FullStrengthTeam2:
                            _currSB[i] = fullStrengthTeam2SB;
                            break;

                        case TitleWindowStoryboardTypes.Team1EmptyNetAppearance:
                            _currSB[i] = Team1EmptyNetAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team2EmptyNetAppearance:
                            _currSB[i] = Team2EmptyNetAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team1EmptyNetDisappearance:
                            _currSB[i] = Team1EmptyNetDisappearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team2EmptyNetDisappearance:
                            _currSB[i] = Team2EmptyNetDisappearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance:
                            _currSB[i] = Team1DelayedPenaltyAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance:
                            _currSB[i] = Team2DelayedPenaltyAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance:
                            _currSB[i] = Team1DelayedPenaltyDisappearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance:
                            _currSB[i] = Team2DelayedPenaltyDisappearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;

                        case TitleWindowStoryboardTypes.NonStopPlayAppearance:
                            _currSB[i] = NonStopPlayAppearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.NonStopPlayDisappearance:
                            _currSB[i] = NonStopPlayDisappearanceSb;
                            handoffBehavior = HandoffBehavior.Compose;
                            break;

                        // Stopped leaves the slot empty, and the null-conditional seek calls then
                        // skip it.
                        case TitleWindowStoryboardTypes.Stopped:
                            _currSB[i] = null;
                            break;
                    }

                    if (_currSB[i] != null)
                    {
                        // The third argument makes the storyboard controllable, which WPF requires
                        // for the later Pause, Seek and Stop calls on mainCanvas. Pausing at once
                        // means time advances only through the explicit seeks.
                        _currSB[i].Begin(mainCanvas, handoffBehavior, true);
                        _currSB[i].Pause(mainCanvas);
                    }
                }
            }

            // Stored before seeking, so OnSbTypeChanged can later play the set out from this
            // frame.
            _currSBFrame = frameNum;
            {
                for (int i = 0; i < _currSB.Length; ++i)
                {
                    // Every frame from 0 is sought in order instead of jumping straight to
                    // frameNum. With a 40 ms frame, frame 3 seeks 0, 40, 80 and 120 ms.
                    for (int frameIndex = 0; frameIndex <= _currSBFrame; ++frameIndex)
                    {
                        _currSB[i]?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(frameIndex * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                    }
                }
            }
        }

        /// <summary>
        /// State for the last-player channel, kept apart from the main set so both can animate at
        /// once. _currSBFrame below is the main set's frame and is shared by all its slots.
        /// </summary>
        TitleWindowStoryboardTypes4LP _currSbType4LP;
        int _currSBFrame;
        Storyboard _currSB4LP;
        int _currSBFrame4LP;

        /// <summary>
        /// Renders one frame of the last-player storyboard. A new type, or a frame lower than the
        /// current one, restarts it: the old storyboard is played to its end and stopped, then the
        /// new one is looked up, begun controllable with Compose, and paused. Stepping backwards
        /// with the same type therefore replays it from the start, after which frames 0 through
        /// frameNum are sought in order.
        /// </summary>
        public void SetAnimationFrame4LP(TitleWindowStoryboardTypes4LP sbType, int frameNum)
        {
            if (_currSbType4LP != sbType || frameNum < _currSBFrame4LP)
            {
                // GetStoryboardDuration4LP gives zero for the types it does not list. For those,
                // the play-out loop covers only frame 0, and only when the current frame is 0.
                var durationInFrames = (int)(GetStoryboardDuration4LP(_currSbType4LP).TotalMilliseconds / Constants.s_frameDuration + 0.499);
                for (int frameIndex = _currSBFrame4LP; frameIndex <= durationInFrames; ++frameIndex)
                {
                    _currSB4LP?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(frameIndex * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                }

                _currSB4LP?.Stop();

                _currSbType4LP = sbType;

                switch (_currSbType4LP)
                {
                    case TitleWindowStoryboardTypes4LP.LastPlayerScore:
                        _currSB4LP = lastScoreSB;
                        break;
                    case TitleWindowStoryboardTypes4LP.LastPlayerFouls:
                        _currSB4LP = lastFoulSB;
                        break;
                    case TitleWindowStoryboardTypes4LP.LastPlayerIdle:
                        _currSB4LP = lastIdleSB;
                        break;
                    // LastPlayerNone leaves no storyboard, so the seek calls below do nothing.
                    case TitleWindowStoryboardTypes4LP.LastPlayerNone:
                        _currSB4LP = null;
                        break;
                }

                if (_currSB4LP != null)
                {
                    _currSB4LP.Begin(mainCanvas, HandoffBehavior.Compose, true);
                    _currSB4LP.Pause(mainCanvas);
                }
            }

            _currSBFrame4LP = frameNum;
            {
                var timeSpan = TimeSpan.FromMilliseconds(_currSBFrame4LP * Constants.s_frameDuration);
                for (int frameIndex = 0; frameIndex <= _currSBFrame4LP; ++frameIndex)
                {
                    _currSB4LP?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(frameIndex * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                }
            }
        }

        /// <summary>
        /// Returns true when the given pair differs from the one last passed to
        /// SetLastPlayerParams. Callers can test this before filling the panel again.
        /// </summary>
        public bool IsAnotherLastPlayer(int teamId, int playerId)
        {
            return teamId != _teamId4LP || playerId != _playerId4LP;
        }

        /// <summary>
        /// Records the player, then fills the last-player panel. Three fixed TextBlocks get the
        /// numbers, and each dictionary entry sets the text, image and image brush of a control
        /// named from its key: player key "Photo" targets "LastPlayer_Photo", team key "Logo"
        /// targets "LastPlayer_Team_Logo". The team loop runs second, so its write wins if a player
        /// key like "Team_Logo" names the same control. Null dictionaries are skipped.
        /// </summary>
        public void SetLastPlayerParams(int teamId, int playerId, int score, int fouls, int foulsTotal, Dictionary<string, string> playerParamsDict, Dictionary<string, string> teamParamsDict)
        {
            _teamId4LP = teamId;
            _playerId4LP = playerId;

            SetTextBlockText(s_lastPlayerScore, score.ToString());
            SetTextBlockText(s_lastPlayerFouls, fouls.ToString());
            SetTextBlockText(s_lastPlayerFoulsTotal, foulsTotal.ToString());

            if (playerParamsDict != null)
            {
                foreach (string postfix in playerParamsDict.Keys)
                {
                    var value = playerParamsDict[postfix];
                    var ctrlName = string.Format("{0}_{1}", s_lastPlayerPrefix, postfix);
                    SetTextBlockText(ctrlName, value);
                    SetImage(ctrlName, _titlePlugin.GetFullPath(value));
                    SetImageBrush(ctrlName, _titlePlugin.GetFullPath(value));
                }
            }

            if (teamParamsDict != null)
            {
                foreach (string postfix in teamParamsDict.Keys)
                {
                    var value = teamParamsDict[postfix];
                    var ctrlName = string.Format("{0}_{1}", s_lastPlayerTeamPrefix, postfix);
                    SetTextBlockText(ctrlName, value);
                    SetImage(ctrlName, _titlePlugin.GetFullPath(value));
                    SetImageBrush(ctrlName, _titlePlugin.GetFullPath(value));
                }
            }
        }

        /// <summary>
        /// Maps a type to its loaded duration. Paired team-1/team-2 types share the value taken
        /// from the team-1 storyboard, and Stopped reports the appearance duration. Any other value
        /// returns zero.
        /// </summary>
        public TimeSpan GetStoryboardDuration(TitleWindowStoryboardTypes sbType)
        {
            switch (sbType)
            {
                case TitleWindowStoryboardTypes.Stopped:
                case TitleWindowStoryboardTypes.AppearanceSb: return _appearanceSbDuration;
                case TitleWindowStoryboardTypes.DisappearanceSb: return _disappearanceSbDuration;
                case TitleWindowStoryboardTypes.IdleSb: return _idleSbDuration;
                case TitleWindowStoryboardTypes.Goal1Sb: return _goal1SbDuration;
                case TitleWindowStoryboardTypes.Goal2Sb: return _goal2SbDuration;

                case TitleWindowStoryboardTypes.Delete1Team1:
                case TitleWindowStoryboardTypes.Delete1Team2:
                case TitleWindowStoryboardTypes.Delete2Team1:
                case TitleWindowStoryboardTypes.Delete2Team2: return _teamDeleteSbDuration;

                case TitleWindowStoryboardTypes.DisappearanceDelete1Team1:
                case TitleWindowStoryboardTypes.DisappearanceDelete1Team2:
                case TitleWindowStoryboardTypes.DisappearanceDelete2Team1:
                case TitleWindowStoryboardTypes.DisappearanceDelete2Team2: return _disappearanceDeleteTeamSbDuration;

                case TitleWindowStoryboardTypes.DeleteTeam1toTeam2:
                case TitleWindowStoryboardTypes.DeleteTeam2toTeam1: return _deleteTeamToTeamSbDuration;

                case TitleWindowStoryboardTypes.FullStrengthTeam1:
                case TitleWindowStoryboardTypes.FullStrengthTeam2: return _fullStrengthSbDuration;

                case TitleWindowStoryboardTypes.AddTimeAppearance: return _addTimeAppearanceSbDuration;
                case TitleWindowStoryboardTypes.AddTimeDisappearance: return _addTimeDisappearanceSbDuration;

                case TitleWindowStoryboardTypes.Team1EmptyNetAppearance:
                case TitleWindowStoryboardTypes.Team2EmptyNetAppearance: return _teamEmptyNetAppearanceDuration;

                case TitleWindowStoryboardTypes.Team1EmptyNetDisappearance:
                case TitleWindowStoryboardTypes.Team2EmptyNetDisappearance: return _teamEmptyNetDisappearanceDuration;

                case TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance:
                case TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance: return _teamDelayedPenaltyAppearanceDuration;

                case TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance:
                case TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance: return _teamDelayedPenaltyDisappearanceDuration;

                case TitleWindowStoryboardTypes.NonStopPlayAppearance: return _nonStopPlayAppearanceSbDuration;
                case TitleWindowStoryboardTypes.NonStopPlayDisappearance: return _nonStopPlayDisappearanceDuration;
            }

            return new TimeSpan();
        }

        /// <summary>
        /// Only the score and fouls types have a duration here. Any other value returns a zero
        /// TimeSpan.
        /// </summary>
        public TimeSpan GetStoryboardDuration4LP(TitleWindowStoryboardTypes4LP sbType)
        {
            switch (sbType)
            {
                case TitleWindowStoryboardTypes4LP.LastPlayerScore: return _lastScoreSbDuration;
                case TitleWindowStoryboardTypes4LP.LastPlayerFouls: return _lastFoulSbDuration;
            }

            return new TimeSpan();
        }

        /// <summary>
        /// Checks a XAML layout file without binding anything. It parses the file, adds an entry
        /// for each required named element and storyboard recording whether it was found, and
        /// derives the plugin state from that list. The list is cleared first, so it describes only
        /// this file. If the root is not a UserControl, the state stays Closed and the list stays
        /// empty.
        /// </summary>
        protected override void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            state = PluginState.Closed;
            absentElements.Clear();

            using (StreamReader stream = new StreamReader(fileName))
            {
                ParserContext context = new ParserContext();

                // Setting BaseUri to the file's directory lets relative URIs inside the XAML
                // resolve against that folder. The trailing backslash makes the directory itself
                // the base; without it a relative name would resolve against the parent folder.
                context.BaseUri = new Uri(System.IO.Path.GetDirectoryName(fileName) + "\\");
                // Parse errors from XamlReader.Load propagate out of this method, and the using
                // block still disposes the reader.
                UserControl main = XamlReader.Load(stream.BaseStream, context) as UserControl;
                if (main == null)
                {
                    state = PluginState.Closed;
                    return;
                }

                // Each entry pairs the markup shown for a missing element with whether FindName
                // found an element of the expected type. An element with the right name but a
                // different type counts as absent.
                absentElements.Add(new AbsentElementDesc(string.Format($"<Canvas x:Name='{s_mainCanvas}' />"),
                                                         main.FindName(s_mainCanvas) as Canvas != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team1Score}' />"),
                                                         main.FindName(s_team1Score) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team2Score}' />"),
                                                         main.FindName(s_team2Score) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_addTime}' />"),
                                                         main.FindName(s_addTime) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_periodNum}' />"),
                                                         main.FindName(s_periodNum) as TextBlock != null, false));

                // The timer entry is satisfied by either TimerBlock or Timer, matching the
                // fallback LoadCtrlsInternal uses for timerBlock.
                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_timer1}' />"),
                                                         main.FindName(s_timer1) as TextBlock != null || main.FindName(s_timer2) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_timerMM}' />"),
                                                         main.FindName(s_timerMM) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_timerSS}' />"),
                                                         main.FindName(s_timerSS) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_localTime}' />"),
                                                         main.FindName(s_localTime) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_NonStopTimer}' />"),
                                                        main.FindName(s_NonStopTimer) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team1Delete1Time}' />"),
                                                         main.FindName(s_team1Delete1Time) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team1Delete2Time}' />"),
                                                         main.FindName(s_team1Delete2Time) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team2Delete1Time}' />"),
                                                         main.FindName(s_team2Delete1Time) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team2Delete2Time}' />"),
                                                         main.FindName(s_team2Delete2Time) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team1PenDesc}' />"),
                                                         main.FindName(s_team1PenDesc) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_team2PenDesc}' />"),
                                                         main.FindName(s_team2PenDesc) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_lastPlayerScore}' />"), 
                                                         main.FindName(s_lastPlayerScore) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_lastPlayerFouls}' />"), 
                                                         main.FindName(s_lastPlayerFouls) as TextBlock != null, false));

                absentElements.Add(new AbsentElementDesc(string.Format($"<TextBlock x:Name='{s_lastPlayerFoulsTotal}' />"),
                                                         main.FindName(s_lastPlayerFoulsTotal) as TextBlock != null, false));

                // The first three storyboards are checked with true and all later ones with false.
                // This is the same split LoadCtrlsInternal makes between LoadStoryboardInternal
                // and TryLoadStoryboardInternal.
                TitleWindowHelper.CheckStoryboardInternal(main, s_appearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(main, s_disappearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(main, s_idleStoryboard, absentElements, true);

                TitleWindowHelper.CheckStoryboardInternal(main, s_delete1Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_delete1Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_delete2Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_delete2Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_disappearanceDelete1Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_disappearanceDelete1Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_disappearanceDelete2Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_disappearanceDelete2Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_deleteTeam1toTeam2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_deleteTeam2toTeam1Storyboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_fullStrengthTeam1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_fullStrengthTeam2Storyboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_team1EmptyNetAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team2EmptyNetAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team1EmptyNetDisappearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team2EmptyNetDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_team1DelayedPenaltyAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team2DelayedPenaltyAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team1DelayedPenaltyDisappearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_team2DelayedPenaltyDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_addTimeAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_addTimeDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_goal1TeamStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_goal2TeamStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_lastScoreStroyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_lastFoulStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_lastIdleStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(main, s_NonStopPlayAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(main, s_NonStopPlayDisappearanceStoryboard, absentElements, false);

                // The state is derived from the collected entries alone; elements not entered
                // above do not affect it.
                TitleWindowHelper.GetPluginState(absentElements, out state);
            }
        }

        /// <summary>
        /// Lists the fixed controls that are bound by FindName. The period and prefix walks skip
        /// these names, so none is ever taken as a period name or a penalty-player control.
        /// Clearing first keeps repeated calls from adding entries twice.
        /// </summary>
        protected override void FillRestrictedNames()
        {
            _restrictedNames.Clear();
            _restrictedNames.Add(s_team1Score);
            _restrictedNames.Add(s_team2Score);
            _restrictedNames.Add(s_periodNum);
            _restrictedNames.Add(s_addTime);
            _restrictedNames.Add(s_timer1);
            _restrictedNames.Add(s_timer2);
            _restrictedNames.Add(s_timerMM);
            _restrictedNames.Add(s_timerSS);
            _restrictedNames.Add(s_localTime);
            _restrictedNames.Add(s_NonStopTimer);
            _restrictedNames.Add(s_team1Delete1Time);
            _restrictedNames.Add(s_team1Delete2Time);
            _restrictedNames.Add(s_team2Delete1Time);
            _restrictedNames.Add(s_team2Delete2Time);
            _restrictedNames.Add(s_team1PenDesc);
            _restrictedNames.Add(s_team2PenDesc);
        }

        /// <summary>
        /// Binds the named elements of a newly loaded control. _periodNames is cleared before the
        /// walk that refills it, and each penalty slot's list is recreated before its prefix walk
        /// appends to it. The walks start at mainCanvas, while FindName uses ctrl's name scope.
        /// Each penalty id is reset to -1 so the next UpdatePlayerPenaltyInfo repaints the slot.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            // A null control throws NotSupportedException before any state is touched.
            if (ctrl == null)
                throw new NotSupportedException();

            _periodNames.Clear();

            EnumAllPeriodsTextBlocks(mainCanvas);

            team1Goals = ctrl.FindName(s_team1Score) as TextBlock;
            team2Goals = ctrl.FindName(s_team2Score) as TextBlock;

            additionTime = ctrl.FindName(s_addTime) as TextBlock;
            maxAdditionTime = ctrl.FindName(s_maxAddTime) as TextBlock;
            periodNum = ctrl.FindName(s_periodNum) as TextBlock;
            timerBlock = ctrl.FindName(s_timer1) as TextBlock;
            // Falls back to the Timer name when no TimerBlock exists; when both exist, TimerBlock
            // is used.
            if (timerBlock == null)
            {
                timerBlock = ctrl.FindName(s_timer2) as TextBlock;
            }
            timerMM = ctrl.FindName(s_timerMM) as TextBlock;
            timerSS = ctrl.FindName(s_timerSS) as TextBlock;
            localTime = ctrl.FindName(s_localTime) as TextBlock;
            nonStopTimer = ctrl.FindName(s_NonStopTimer) as TextBlock;

            for (int i = 0; i < 2; ++i)
            {
                // Shots TextBlocks are bound only when SetShotsOnGoalName was called with a
                // non-empty name before this load. The name is formatted as Team_<n>_<name>, so
                // "Shots" gives Team_1_Shots and Team_2_Shots.
                if (_changingParams.ShotsOnGoalName != "")
                {
                    string shotsOnGoalTextBlockCtrlName = string.Format(s_teamXname, i + 1, _changingParams.ShotsOnGoalName);
                    shotsOnGoal[i] = ctrl.FindName(shotsOnGoalTextBlockCtrlName) as TextBlock;
                }

                for (int j = 0; j < 2; ++j)
                {
                    // Teams and penalties are zero-based in the arrays but one-based in names, so
                    // i = 0, j = 1 gives the prefix Team_1_Delete_2_.
                    string prefixCtrlName = string.Format(s_teamDeletePrefix, i + 1, j + 1);
                    InitPenaltyPlayerCtrlNames(i, j);
                    EnumAllTextBlocksWithPrefix(mainCanvas, prefixCtrlName, PenaltyPlayerCtrlNames(i, j));
                    _changingParams.SetPenaltyId(i, j, -1);
                }
            }

            team1Delete1 = ctrl.FindName(s_team1Delete1Time) as TextBlock;
            team1Delete2 = ctrl.FindName(s_team1Delete2Time) as TextBlock;
            team2Delete1 = ctrl.FindName(s_team2Delete1Time) as TextBlock;
            team2Delete2 = ctrl.FindName(s_team2Delete2Time) as TextBlock;

            team1PenDesc = ctrl.FindName(s_team1PenDesc) as TextBlock;
            team2PenDesc = ctrl.FindName(s_team2PenDesc) as TextBlock;

            // The three core storyboards load through LoadStoryboardInternal and the rest through
            // TryLoadStoryboardInternal. Both hand back the storyboard and its duration through
            // out parameters.
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_appearanceStoryboard, out appearanceSB, out _appearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_disappearanceStoryboard, out disappearanceSB, out _disappearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_idleStoryboard, out idleSB, out _idleSbDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_goal1TeamStoryboard, out goal1TeamSB, out _goal1SbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_goal2TeamStoryboard, out goal2TeamSB, out _goal2SbDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_addTimeAppearanceStoryboard, out addTimeAppearanceSB, out _addTimeAppearanceSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_addTimeDisappearanceStoryboard, out addTimeDisappearanceSB, out _addTimeDisappearanceSbDuration);

            // The other members of each storyboard group write their lengths here, and those
            // values are discarded. Only the first storyboard of each group sets the shared
            // duration field.
            TimeSpan nonUsedDuration;

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete1Team1Storyboard, out delete1Team1SB, out _teamDeleteSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete1Team2Storyboard, out delete1Team2SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete2Team1Storyboard, out delete2Team1SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete2Team2Storyboard, out delete2Team2SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete1Team1Storyboard, out disappearanceDelete1Team1SB, out _disappearanceDeleteTeamSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete1Team2Storyboard, out disappearanceDelete1Team2SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete2Team1Storyboard, out disappearanceDelete2Team1SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete2Team2Storyboard, out disappearanceDelete2Team2SB, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_deleteTeam1toTeam2Storyboard, out deleteTeam1toTeam2SB, out _deleteTeamToTeamSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_deleteTeam2toTeam1Storyboard, out deleteTeam2toTeam1SB, out nonUsedDuration);
            
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_fullStrengthTeam1Storyboard, out fullStrengthTeam1SB, out _fullStrengthSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_fullStrengthTeam2Storyboard, out fullStrengthTeam2SB, out nonUsedDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1EmptyNetAppearanceStoryboard, out Team1EmptyNetAppearanceSb, out _teamEmptyNetAppearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2EmptyNetAppearanceStoryboard, out Team2EmptyNetAppearanceSb, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1EmptyNetDisappearanceStoryboard, out Team1EmptyNetDisappearanceSb, out _teamEmptyNetDisappearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2EmptyNetDisappearanceStoryboard, out Team2EmptyNetDisappearanceSb, out nonUsedDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1DelayedPenaltyAppearanceStoryboard, out Team1DelayedPenaltyAppearanceSb, out _teamDelayedPenaltyAppearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2DelayedPenaltyAppearanceStoryboard, out Team2DelayedPenaltyAppearanceSb, out nonUsedDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1DelayedPenaltyDisappearanceStoryboard, out Team1DelayedPenaltyDisappearanceSb, out _teamDelayedPenaltyDisappearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2DelayedPenaltyDisappearanceStoryboard, out Team2DelayedPenaltyDisappearanceSb, out nonUsedDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastScoreStroyboard, out lastScoreSB, out _lastScoreSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastFoulStoryboard, out lastFoulSB, out _lastFoulSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastIdleStoryboard, out lastIdleSB, out _lastIdleSbDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_NonStopPlayAppearanceStoryboard, out NonStopPlayAppearanceSb, out _nonStopPlayAppearanceSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_NonStopPlayDisappearanceStoryboard, out NonStopPlayDisappearanceSb, out _nonStopPlayDisappearanceDuration);
        }

        /// <summary>
        /// Drops the references to the bound TextBlocks and storyboards listed here. The setters'
        /// and seek calls' null checks then turn updates for them into no-ops until the next load.
        /// </summary>
        protected override void ResetCtrlsInternal()
        {
            team1Goals = null;
            team2Goals = null;
            periodNum = null;
            timerBlock = null;
            timerMM = null;
            timerSS = null;
            additionTime = null;
            maxAdditionTime = null;
            localTime = null;
            nonStopTimer = null;

            appearanceSB = null;
            disappearanceSB = null;
            goal1TeamSB = null;
            goal2TeamSB = null;
            idleSB = null;

            delete1Team1SB = null;
            delete1Team2SB = null;

            delete2Team1SB = null;
            delete2Team2SB = null;

            disappearanceDelete1Team1SB = null;
            disappearanceDelete1Team2SB = null;

            disappearanceDelete2Team1SB = null;
            disappearanceDelete2Team2SB = null;

            deleteTeam1toTeam2SB = null;
            deleteTeam2toTeam1SB = null;

            fullStrengthTeam1SB = null;
            fullStrengthTeam2SB = null;

            addTimeAppearanceSB = null;
            addTimeDisappearanceSB = null;

            Team1EmptyNetAppearanceSb = null;
            Team2EmptyNetAppearanceSb = null;
            Team1EmptyNetDisappearanceSb = null;
            Team2EmptyNetDisappearanceSb = null;

            Team1DelayedPenaltyAppearanceSb = null;
            Team2DelayedPenaltyAppearanceSb = null;
            Team1DelayedPenaltyDisappearanceSb = null;
            Team2DelayedPenaltyDisappearanceSb = null;

            lastScoreSB = null;
            lastFoulSB = null;
            lastIdleSB = null;
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Element names the layout XAML must use. CheckXamlInternal, FillRestrictedNames and
        /// LoadCtrlsInternal all look elements up by these exact strings.
        /// </summary>
        static readonly string s_team1Score = "Team_1_Score";
        static readonly string s_team2Score = "Team_2_Score";

        static readonly string s_addTime = "AddTime";
        static readonly string s_maxAddTime = "MaxAddTime";
        static readonly string s_periodNum = "PeriodNum";
        /// <summary>
        /// Two accepted names for the main timer TextBlock; TimerBlock is tried first.
        /// </summary>
        static readonly string s_timer1 = "TimerBlock";
        static readonly string s_timer2 = "Timer";
        static readonly string s_timerMM = "TimerMM";
        static readonly string s_timerSS = "TimerSS";
        static readonly string s_localTime = "Time";
        static readonly string s_NonStopTimer = "NonStopTimer";

        /// <summary>
        /// Composite-format prefix for penalty-player controls, filled with one-based team and
        /// penalty numbers. UpdatePlayerPenaltyInfo strips its formatted length from a control name
        /// to get the data key.
        /// </summary>
        static readonly string s_teamDeletePrefix = "Team_{0}_Delete_{1}_";
        /// <summary>
        /// These fixed names have no underscore after Delete, so they never carry the
        /// Team_&lt;n&gt;_Delete_&lt;m&gt;_ prefix. They are also listed as restricted.
        /// </summary>
        static readonly string s_team1Delete1Time = "Team_1_Delete1";
        static readonly string s_team1Delete2Time = "Team_1_Delete2";
        static readonly string s_team2Delete1Time = "Team_2_Delete1";
        static readonly string s_team2Delete2Time = "Team_2_Delete2";

        static readonly string s_team1PenDesc = "Team_1_PenaltyDesc";
        static readonly string s_team2PenDesc = "Team_2_PenaltyDesc";

        static readonly string s_appearanceStoryboard = "AppearanceStoryboard";
        static readonly string s_disappearanceStoryboard = "DisappearanceStoryboard";
        static readonly string s_idleStoryboard = "IdleStoryboard";

        static readonly string s_delete1Team1Storyboard = "Delete1Team1Storyboard";
        static readonly string s_delete1Team2Storyboard = "Delete1Team2Storyboard";
        
        static readonly string s_delete2Team1Storyboard = "Delete2Team1Storyboard";
        static readonly string s_delete2Team2Storyboard = "Delete2Team2Storyboard";

        static readonly string s_disappearanceDelete1Team1Storyboard = "DisappearanceDelete1Team1Storyboard";
        static readonly string s_disappearanceDelete1Team2Storyboard = "DisappearanceDelete1Team2Storyboard";

        static readonly string s_disappearanceDelete2Team1Storyboard = "DisappearanceDelete2Team1Storyboard";
        static readonly string s_disappearanceDelete2Team2Storyboard = "DisappearanceDelete2Team2Storyboard";

        static readonly string s_deleteTeam1toTeam2Storyboard = "DeleteTeam1toTeam2Storyboard";
        static readonly string s_deleteTeam2toTeam1Storyboard = "DeleteTeam2toTeam1Storyboard";

        static readonly string s_fullStrengthTeam1Storyboard = "Team1FullStrengthStoryboard";
        static readonly string s_fullStrengthTeam2Storyboard = "Team2FullStrengthStoryboard";

        static readonly string s_team1EmptyNetAppearanceStoryboard = "Team1EmptyNetAppearanceStoryboard";
        static readonly string s_team2EmptyNetAppearanceStoryboard = "Team2EmptyNetAppearanceStoryboard";
        static readonly string s_team1EmptyNetDisappearanceStoryboard = "Team1EmptyNetDisappearanceStoryboard";
        static readonly string s_team2EmptyNetDisappearanceStoryboard = "Team2EmptyNetDisappearanceStoryboard";

        static readonly string s_team1DelayedPenaltyAppearanceStoryboard = "Team1DelayedPenaltyAppearanceStoryboard";
        static readonly string s_team2DelayedPenaltyAppearanceStoryboard = "Team2DelayedPenaltyAppearanceStoryboard";
        static readonly string s_team1DelayedPenaltyDisappearanceStoryboard = "Team1DelayedPenaltyDisappearanceStoryboard";
        static readonly string s_team2DelayedPenaltyDisappearanceStoryboard = "Team2DelayedPenaltyDisappearanceStoryboard";

        static readonly string s_addTimeAppearanceStoryboard = "AddTimeAppearanceStoryboard";
        static readonly string s_addTimeDisappearanceStoryboard = "AddTimeDisappearanceStoryboard";

        static readonly string s_goal1TeamStoryboard = "Goal1TeamStoryboard";
        static readonly string s_goal2TeamStoryboard = "Goal2TeamStoryboard";

        static readonly string s_lastScoreStroyboard = "LastScoreStoryboard";
        static readonly string s_lastFoulStoryboard = "LastFoulStoryboard";
        static readonly string s_lastIdleStoryboard = "LastIdleStoryboard";

        /// <summary>
        /// Fixed last-player TextBlocks that receive plain numbers. SetLastPlayerParams builds the
        /// other control names as LastPlayer_&lt;key&gt; or LastPlayer_Team_&lt;key&gt;.
        /// </summary>
        static readonly string s_lastPlayerScore = "LastPlayer_Score";
        static readonly string s_lastPlayerFouls = "LastPlayer_Fouls";
        static readonly string s_lastPlayerFoulsTotal = "LastPlayer_FoulsTotal";
        static readonly string s_lastPlayerPrefix = "LastPlayer";
        static readonly string s_lastPlayerTeamPrefix = "LastPlayer_Team";

        static readonly string s_NonStopPlayAppearanceStoryboard = "NonStopPlayAppearanceStoryboard";
        static readonly string s_NonStopPlayDisappearanceStoryboard = "NonStopPlayDisappearanceStoryboard";

        /// <summary>
        /// EnumAllPeriodsTextBlocks needs this exact casing in its Contains test, then compares the
        /// part before the first underscore with it ignoring case.
        /// </summary>
        static readonly string s_periodPrefix = "Period";
        /// <summary>
        /// Format for per-team shots controls: {0} is the one-based team number and {1} is the
        /// configured name.
        /// </summary>
        static readonly string s_teamXname = "Team_{0}_{1}";
        #endregion
    }
}
