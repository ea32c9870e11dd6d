// Stand-in for the COM interop assembly "IWshRuntimeLibrary" (Windows Script Host Object Model,
// wshom.ocx) that a <COMReference> would generate. It declares only what App uses and reaches the
// WScript.Shell object late-bound, so it builds without the type library.
using System;

namespace IWshRuntimeLibrary
{
    public interface IWshCollection
    {
        object Item(ref object Index);
    }

    public interface IWshShortcut
    {
        string Description { get; set; }
        string IconLocation { get; set; }
        string TargetPath { get; set; }
        void Save();
    }

    public class WshShell
    {
        private readonly dynamic _Shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));

        public IWshCollection SpecialFolders => new WshCollection(_Shell.SpecialFolders);

        public object CreateShortcut(string PathLink) => new WshShortcut(_Shell.CreateShortcut(PathLink));

        private sealed class WshCollection : IWshCollection
        {
            private readonly dynamic _Collection;
            internal WshCollection(dynamic collection) { _Collection = collection; }
            public object Item(ref object Index) => _Collection.Item(Index);
        }

        private sealed class WshShortcut : IWshShortcut
        {
            private readonly dynamic _Link;
            internal WshShortcut(dynamic link) { _Link = link; }
            public string Description { get => _Link.Description; set => _Link.Description = value; }
            public string IconLocation { get => _Link.IconLocation; set => _Link.IconLocation = value; }
            public string TargetPath { get => _Link.TargetPath; set => _Link.TargetPath = value; }
            public void Save() => _Link.Save();
        }
    }
}
