/*
 * Serializable value holding four string-to-string parameter maps: the selected player, the two
 * teams and the selected team.
 */
using System;
using System.Collections.Generic;

namespace StaticTablePlugin
{
    /// <summary>
    /// Keep game model.
    /// </summary>
    [Serializable]
    public struct GameModel
    {
        public readonly Dictionary<string, string> SelectedPlayerParams;
        public readonly Dictionary<string, string> Team1Params;
        public readonly Dictionary<string, string> Team2Params;
        public readonly Dictionary<string, string> SelectedTeamParams;

        /// <summary>
        /// Stores the given references as they are. readonly stops reassignment but not changes to
        /// the dictionaries' contents, and default(GameModel) leaves all four null.
        /// </summary>
        public GameModel(
            Dictionary<string, string> spp,
            Dictionary<string, string> t1p,
            Dictionary<string, string> t2p,
            Dictionary<string, string> stp)
        {
            SelectedPlayerParams = spp;
            Team1Params = t1p;
            Team2Params = t2p;
            SelectedTeamParams = stp;
        }

    }
}
