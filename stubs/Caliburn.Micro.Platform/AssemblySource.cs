// Stand-in for Caliburn.Micro's WPF half: the assemblies searched for views.
using System.Reflection;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        public static readonly List<Assembly> Instance = new();
    }
}
