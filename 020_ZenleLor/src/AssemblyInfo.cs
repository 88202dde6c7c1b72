using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Общие сведения об этой сборке предоставляются следующим набором
// набор атрибутов. Измените значения этих атрибутов, чтобы изменить сведения,
// связанные со сборкой.

[assembly: AssemblyCompany("Example Media")]
[assembly: AssemblyProduct("SelleLorPlayList")]
[assembly: AssemblyCopyright("Copyright © SelleLor-studios.com 2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Параметр ComVisible со значением FALSE делает типы в сборке невидимыми 
// для COM-компонентов. Если требуется обратиться к типу в этой сборке через
// COM, задайте для атрибута ComVisible значение TRUE для этого типа.

[assembly: ComVisible(false)]

// Следующий GUID служит для идентификации библиотеки типов, если этот проект будет видимым для COM

[assembly: Guid("b31e15fd-4ea2-4699-be9b-174f641a7be7")]
