using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvveVex
{
    /// <summary>
    /// A node of the settings tree: a string value (Str), a comment and named members.
    /// </summary>
    public interface IItem : IHashString
    {
        string Comment { get; set; }

        IEnumerable<MemberName<IItem>> GetMembers();

        void SetFrom(IItem item);
    }

    public class MemberName<T>
    {
        public readonly HashString Name;
        public readonly T Item;

        public MemberName(string name, T item)
        {
            Name = new HashString(name);
            Item = item;
        }
    }

    /// <summary>
    /// Marks a field that is created before the constructor body of its class runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AutoInitAttribute : Attribute
    {
    }

    /// <summary>
    /// A class whose [AutoInit] fields are created when it is made.
    /// </summary>
    public class AutoClass
    {
        private static readonly Dictionary<Type, FieldInfo[]> AutoFields = new Dictionary<Type, FieldInfo[]>();

        protected AutoClass()
        {
            Init(this);
        }

        // Creates each null [AutoInit] field of the object with its type's parameterless constructor
        internal static void Init(object obj)
        {
            FieldInfo[] fields;
            lock (AutoFields)
            {
                Type type = obj.GetType();
                if (!AutoFields.TryGetValue(type, out fields))
                    AutoFields[type] = fields = Fields(type).Where(f => f.IsDefined(typeof(AutoInitAttribute), false)).ToArray();
            }
            foreach (FieldInfo field in fields)
            {
                if (field.GetValue(obj) == null)
                    field.SetValue(obj, Activator.CreateInstance(field.FieldType, true));
            }
        }

        // Instance fields of the type and its bases, the bases' first
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var types = new Stack<Type>();
            for (; type != null && type != typeof(object); type = type.BaseType)
                types.Push(type);
            return types.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        }
    }

    /// <summary>
    /// An item without a type: it carries whatever members it is given under their names, so data
    /// that no class reads is kept and saved again.
    /// </summary>
    public class ItemCarry : HashString, IItem
    {
        protected readonly List<MemberName<IItem>> _Members = new List<MemberName<IItem>>();

        public string Comment { get; set; }

        public virtual IEnumerable<MemberName<IItem>> GetMembers()
        {
            return _Members;
        }

        public ItemCarry FindOrCreateMember(string name)
        {
            var member = _Members.FirstOrDefault(m => m.Name.Str == name);
            if (member != null && member.Item is ItemCarry)
                return (ItemCarry)member.Item;
            var item = new ItemCarry();
            if (member != null)
                _Members.Remove(member);
            _Members.Add(new MemberName<IItem>(name, item));
            return item;
        }

        public void SetFrom(IItem item)
        {
            Str = item.Str;
            if (item.Comment != null)
                Comment = item.Comment;
            SetMembersFrom(item);
        }

        // Copies the members only; this item keeps its own Str
        public void SetFromAndPreserveStr(IItem item)
        {
            SetMembersFrom(item);
        }

        protected virtual void SetMembersFrom(IItem item)
        {
            var members = item.GetMembers().ToList();
            _Members.Clear();
            foreach (MemberName<IItem> member in members)
                Carry(member.Name.Str, member.Item);
        }

        // Keeps a copy of a member under its name
        protected void Carry(string name, IItem item)
        {
            var copy = item is ItemCarryNE ? new ItemCarryNE() : new ItemCarry();
            copy.SetFrom(item);
            AddMember(name, copy);
        }

        internal void AddMember(string name, IItem item)
        {
            _Members.Add(new MemberName<IItem>(name, item));
        }

        // True where nothing would be saved
        public bool IsEmpty
        {
            get { return Str == null && !GetMembers().Any(); }
        }
    }

    /// <summary>
    /// An item that is not saved while it holds nothing.
    /// </summary>
    public class ItemCarryNE : ItemCarry
    {
    }

    /// <summary>
    /// A settings item whose members are its public fields of item types; [AutoInit] fields are
    /// created before the constructor body of the derived class runs. Members read that no field
    /// takes are carried and saved again.
    /// </summary>
    public class Item : ItemCarry
    {
        private static readonly Dictionary<Type, FieldInfo[]> MemberFields = new Dictionary<Type, FieldInfo[]>();
        private ChangedList _changedList;

        public Item()
        {
            AutoClass.Init(this);
        }

        // Handlers called when the value changes
        public ChangedList ChangedList
        {
            get { return _changedList ?? (_changedList = new ChangedList()); }
        }

        public override string Str
        {
            get { return base.Str; }
            set
            {
                if (value == base.Str)
                    return;
                base.Str = value;
                OnChanged();
            }
        }

        protected void OnChanged()
        {
            if (_changedList != null)
                _changedList.Call();
        }

        private FieldInfo[] Members()
        {
            lock (MemberFields)
            {
                FieldInfo[] fields;
                Type type = GetType();
                if (!MemberFields.TryGetValue(type, out fields))
                    MemberFields[type] = fields = AutoClass.Fields(type).Where(f => f.IsPublic && typeof(IItem).IsAssignableFrom(f.FieldType)).ToArray();
                return fields;
            }
        }

        public override IEnumerable<MemberName<IItem>> GetMembers()
        {
            return Members().Select(f => new MemberName<IItem>(f.Name, (IItem)f.GetValue(this)))
                .Where(m => m.Item != null).Concat(_Members);
        }

        protected override void SetMembersFrom(IItem item)
        {
            var members = item.GetMembers().ToList();
            _Members.Clear();
            foreach (MemberName<IItem> member in members)
            {
                if (!SetMemberFrom(member.Name.Str, member.Item))
                    Carry(member.Name.Str, member.Item);
            }
        }

        // Sets the field of the name from the item; false where no field has the name
        protected virtual bool SetMemberFrom(string name, IItem item)
        {
            FieldInfo field = Members().FirstOrDefault(f => f.Name == name);
            if (field == null)
                return false;
            var target = (IItem)field.GetValue(this);
            if (target == null)
                field.SetValue(this, target = (IItem)Activator.CreateInstance(field.FieldType, true));
            target.SetFrom(item);
            return true;
        }
    }
}
