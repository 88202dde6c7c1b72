using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvveVex
{
    /// <summary>
    /// The settings of one part of a program, saved in its assembly's partition of a save file.
    /// </summary>
    public class AppModule : Item
    {
        // The name of the partition that holds the module
        public string Assembly
        {
            get { return GetType().Assembly.GetName().Name; }
        }

        // Starts as a copy of another module
        public void InitFrom(AppModule module)
        {
            SetFrom(module);
        }

        // Called after saved data is set, so the module can mend or complete it
        protected virtual void ApplyDataImpl()
        {
        }

        internal void ApplyData()
        {
            ApplyDataImpl();
        }
    }

    /// <summary>
    /// A file of saved settings: a tree (Carry) with a partition for each assembly and, in it, the
    /// data of each module under its type's name. Derived classes read and write the tree.
    /// </summary>
    public abstract class SaveFile
    {
        public readonly string FileName;
        public ItemCarry Carry = new ItemCarry();
        private readonly List<AppModule> _modules = new List<AppModule>();

        protected SaveFile(string filename)
        {
            FileName = filename;
        }

        protected abstract void LoadOverride();

        protected abstract void SaveOverride();

        // False where the file can't be read; the tree is then empty
        public bool Load()
        {
            try
            {
                LoadOverride();
                return true;
            }
            catch (Exception e)
            {
                Common.Trace.WriteLine("Load " + FileName + ": " + e.Message);
                Carry = new ItemCarry();
                return false;
            }
        }

        // Writes the data of the added modules, with what else the file held
        public void Save()
        {
            foreach (AppModule module in _modules)
            {
                ItemCarry data = GetPartition(module.Assembly).Data.FindOrCreateMember(module.GetType().Name);
                data.SetFrom(module);
            }
            SaveOverride();
        }

        protected void CreateSaveFolder()
        {
            string folder = Path.GetDirectoryName(FileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }

        public Partition GetPartition(string name)
        {
            return new Partition(this, Carry.FindOrCreateMember(name));
        }

        public class Partition
        {
            private readonly SaveFile _file;
            internal readonly ItemCarry Data;

            internal Partition(SaveFile file, ItemCarry data)
            {
                _file = file;
                Data = data;
            }

            // Sets the module from its saved data, if any, and saves it with the file from now on
            public void Add(AppModule module)
            {
                string name = module.GetType().Name;
                IItem data = Data.GetMembers().Where(m => m.Name.Str == name).Select(m => m.Item).FirstOrDefault();
                if (data != null)
                    module.SetFrom(data);
                module.ApplyData();
                _file._modules.Add(module);
            }
        }
    }

    public class SaveFileXml : SaveFile
    {
        public SaveFileXml(string filename)
            : base(filename)
        {
        }

        protected override void LoadOverride()
        {
            Carry = ItemToXml.Parse(File.ReadAllText(FileName));
        }

        protected override void SaveOverride()
        {
            CreateSaveFolder();
            File.WriteAllText(FileName, ItemToXml.ToXmlString(Carry));
        }
    }
}
