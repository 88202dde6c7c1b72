/*
 * Holds the saved file pages, one list of SetsPage per content kind, plus a list of custom
 * commands and the last selected set and page indices.
 */
using EvveVex;

namespace DalriFen
{
    public class SetsPages : Item
    {
        [AutoInit] public ItemList<SetsPage> Rpm;
        [AutoInit] public ItemList<SetsPage> Pict;
        [AutoInit] public ItemList<SetsPage> Film;
        [AutoInit] public ItemList<SetsPage> Sound;
        [AutoInit] public ItemList<SetsPage> AlphaPict;
        [AutoInit] public ItemList<SetsPage> AlphaFilm;
        [AutoInit] public ItemList<SetsPage> TitleScript;
        [AutoInit] public ItemList<SetsPage> TitleObj;
        [AutoInit] public ItemList<SetsPage> Schedule;
        /// <summary>
        /// Unlike the page lists, Custom holds plain Item entries.
        /// </summary>
        [AutoInit] public ItemList<Item> Custom;
        [AutoInit] public Item<int> LastSet;
        [AutoInit] public Item<int> LastPage;

        public SetsPages()
        {
            Comment = "Pages settings";
            Rpm.Comment = "PostPlay pages";
            Pict.Comment = "Pictures pages";
            Film.Comment = "Movies pages";
            Sound.Comment = "Sound files pages";
            AlphaPict.Comment = "Pictures with Alpha pages";
            AlphaFilm.Comment = "Movies with Alpha pages";
            TitleScript.Comment = "Title scripts pages";
            TitleObj.Comment = "Title objects pages";
            Schedule.Comment = "Schedules pages";
            Custom.Comment = "Custom commands";

            // -1 matches no list index; LastPage gets no value here.
            LastSet.Val = -1;
        }
    }
}
