/*
 * Gathers every settings group into one root module, with a static Instance for the application.
 * ParseRestore reads XML straight into the Restore group, while ParseSettings reads a whole
 * document into a temporary Settings and copies chosen groups into this one.
 */
using Common;
using EvveVex;
using System;

namespace DalriFen
{
    public class Settings : AppModule
    {
        [AutoInit]
        public SetsGeneral General;
        [AutoInit]
        public SetsConfiguration Configuration;
        [AutoInit]
        public SetsMisc Misc;
        [AutoInit]
        public SetsInputs Inputs;
        [AutoInit]
        public SetsPages Pages;
        [AutoInit]
        public SetsPrepare Prepare;
        [AutoInit]
        public SetsTime Time;
        [AutoInit]
        public SetsMirror Mirror;
        [AutoInit]
        public SetsLog Log;
        [AutoInit]
        public SetsTitles Titles;
        [AutoInit]
        public SetsRestore Restore;
        [AutoInit]
        public SetsRPM RPM;
        [AutoInit]
        public SetsDefParams DefParams;
        [AutoInit]
        public SetsProgGuide ProgGuide;
        [AutoInit]
        public SetsGpi GPI;
        [AutoInit]
        public SetsSplitEditor SplitEditor;
        [AutoInit]
        public SetsAutoloader Autoloader;
        [AutoInit]
        public SetsCPU CPU;

        public bool CanSave;

        public void ParseRestore(string value)
        {
            ItemToXml.Parse(Restore, value, out Exception exc);
        }

        /// <summary>
        /// Groups with no copy step below (Pages, Mirror, Log and CPU) keep their current values.
        /// </summary>
        public void ParseSettings(string value)
        {
            Settings set = new Settings();
            // A document that fails to parse is not applied, so the live settings keep their
            // current values.
            ItemToXml.Parse(set, value, out Exception exc);
            if (exc != null)
                return;

            // Only the name, picture and taskbar icon are taken from the imported configuration;
            // device, memory and role items stay local.
            Configuration.Name.SetFrom(set.Configuration.Name);
            Configuration.Picture.SetFrom(set.Configuration.Picture);
            Configuration.TaskbarIcon.SetFrom(set.Configuration.TaskbarIcon);
            // General.SetFrom would overwrite AutoRestore with the imported value, so it is read
            // first and put back afterwards.
            bool autorestore = General.AutoRestore.Val;//save
            General.SetFrom(set.General);
            General.AutoRestore.Val = autorestore;//restore
            Misc.SetFrom(set.Misc);
            // SetFromMirr copies only mute and volume for each input line.
            Inputs.SetFromMirr(set.Inputs);
            Prepare.SetFrom(set.Prepare);
            Time.SetFrom(set.Time);
            Titles.SetFrom(set.Titles);
            Restore.SetFrom(set.Restore);
            RPM.SetFrom(set.RPM);
            DefParams.SetFrom(set.DefParams);
            ProgGuide.SetFrom(set.ProgGuide);
            GPI.SetFrom(set.GPI);
            SplitEditor.SetFrom(set.SplitEditor);
            Autoloader.SetFrom(set.Autoloader);
        }

        /// <summary>
        /// Created by the static field initializer with its own descriptive text.
        /// </summary>
        public static Settings Instance = new Settings { Comment = "Application settings" };
    }
}
