/*
 * Holds the title project, the logotype name, a Z-order offset and eight numbered title objects. A
 * ninth, unlisted object at index 0 stands for the logotype. Object maps indexes 0 to 8 onto these
 * objects, loading the logo object's name from Logotype each time. SetObject keeps an object name
 * in at most one slot and writes the logo slot back to Logotype. SetProject clears every Next
 * counter when the project changes.
 */
using Common;
using EvveVex;
using SLOnAirIcons;

namespace DalriFen
{
    public class SetsTitles : Item
    {
        [AutoInit] public Item                Project;
        [AutoInit] public Item                Logotype;
        [AutoInit] public ItemRange<int>      ZOffset;
        [AutoInit] public Item<bool>          AutoAssign;
        [AutoInit] public SetsTitleObject     Object1;
        [AutoInit] public SetsTitleObject     Object2;
        [AutoInit] public SetsTitleObject     Object3;
        [AutoInit] public SetsTitleObject     Object4;
        [AutoInit] public SetsTitleObject     Object5;
        [AutoInit] public SetsTitleObject     Object6;
        [AutoInit] public SetsTitleObject     Object7;
        [AutoInit] public SetsTitleObject     Object8;

        /// <summary>
        /// Not marked AutoInit, so it is built in the constructor. Its name is only a working copy
        /// of Logotype.
        /// </summary>
        SetsTitleObject ObjectLogo;

        public SetsTitles ()
        {
            ZOffset.SetRange(0, 1000000);
            AutoAssign.Val = true;
            ObjectLogo = new SetsTitleObject();

            Comment = "Title objects settings";
            Project.Comment = "Title project";
            Logotype.Comment = "Logotype object";
            ZOffset.Comment = "Z-order offset";
            AutoAssign.Comment = "Auto-assign first eight objects from file";
            Object1.Comment = "Title object 1";
            Object2.Comment = "Title object 2";
            Object3.Comment = "Title object 3";
            Object4.Comment = "Title object 4";
            Object5.Comment = "Title object 5";
            Object6.Comment = "Title object 6";
            Object7.Comment = "Title object 7";
            Object8.Comment = "Title object 8";
        }
        public SetsTitleObject Object (int src)
        {
            switch (src)
            {
                // Refreshing the name here means a change made only to ObjectLogo lasts until the
                // next Object(0) call, unless it is copied to Logotype as SetObject does.
                case  0: ObjectLogo.Name.Str = Logotype.Str; return ObjectLogo;
                case  1: return Object1;
                case  2: return Object2;
                case  3: return Object3;
                case  4: return Object4;
                case  5: return Object5;
                case  6: return Object6;
                case  7: return Object7;
                case  8: return Object8;
                // Any index outside 0 to 8 gives null.
                default: return null;
            }
        }
        public void SetObjectName (int n, string value)
        {
            Object(n).Name.Str = value.IsEmpty() ? "(none)" : value;
        }
        public void SetObject (int n, string value)
        {
            // Covers the logo slot and all eight numbered slots. For example, if slot 3 holds
            // "Clock", SetObject(5, "Clock") names slot 5 and resets slot 3 to "(none)".
            for (int i = 0; i < 9; i++)
            {
                var obj = Object(i);
                if (i == n) obj.Name.Str = value;
                else if (obj.Name.Str == value) obj.Name.Str = "(none)";
            }
            // Needed because the loop may have renamed or cleared ObjectLogo, and only Logotype
            // keeps that name.
            Logotype.Str = ObjectLogo.Name.Str;
        }
        public void SetProject (string value)
        {
            Project.Str = value;
            // A new project starts each numbered object's Next counter again from 0.
            Object1.Next.Val  = 0; Object2.Next.Val  = 0;
            Object3.Next.Val  = 0; Object4.Next.Val  = 0;
            Object5.Next.Val  = 0; Object6.Next.Val  = 0;
            Object7.Next.Val  = 0; Object8.Next.Val  = 0;
        }
    }

    public class SetsTitleObject : Item
    {
        [AutoInit] public Item                Name;
        [AutoInit] public Item<int>           Next;

        /// <summary>
        /// "(none)" is the same placeholder that SetObject and SetObjectName write for an empty
        /// slot.
        /// </summary>
        public SetsTitleObject () => Name.Str = "(none)";
    }
}
