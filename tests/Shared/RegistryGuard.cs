using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

/// <summary>
/// Leaves a key of HKEY_CURRENT_USER as a test found it: the first key of its path that was
/// missing is deleted with all below it; the values of a key that was there are put back.
/// </summary>
sealed class RegistryGuard : IDisposable
{
    readonly string _key, _created;
    readonly Dictionary<string, Tuple<object, RegistryValueKind>> _values;

    public RegistryGuard(string key)
    {
        _key = key;
        string[] parts = key.Split('\\');
        for (int i = 1; i <= parts.Length && _created == null; i++)
        {
            string path = string.Join("\\", parts, 0, i);
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(path))
                if (k == null)
                    _created = path;
        }
        if (_created == null)
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key))
                _values = k.GetValueNames().ToDictionary(n => n, n => Tuple.Create(k.GetValue(n), k.GetValueKind(n)));
    }

    public void Dispose()
    {
        if (_created != null)
        {
            Registry.CurrentUser.DeleteSubKeyTree(_created, false);
            return;
        }
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(_key))
        {
            foreach (string name in k.GetValueNames().Where(n => !_values.ContainsKey(n)))
                k.DeleteValue(name);
            foreach (var value in _values)
                k.SetValue(value.Key, value.Value.Item1, value.Value.Item2);
        }
    }
}
