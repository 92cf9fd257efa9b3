// Test stand-in: WPF's PresentationCore does not exist under Mono. Some model classes keep
// fields of WPF types (for example ModelUtils' banner BitmapImages), which Mono must resolve
// before any member of the class runs. This hands Mono an empty in-memory PresentationCore
// holding just those types, so the model's plain rules can run; nothing of WPF works here.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace DE.Tests.Support
{
    public static class WpfStandIn
    {
        private static readonly string[] ClassNames =
        {
            "System.Windows.Media.Imaging.BitmapImage",
        };

        private static bool installed;
        private static AssemblyBuilder standIn;

        public static void Install()
        {
            if (installed || Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                AssemblyName name = new AssemblyName(e.Name);
                if (name.Name != "PresentationCore")
                {
                    return null;
                }
                if (standIn == null)
                {
                    standIn = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                    ModuleBuilder module = standIn.DefineDynamicModule(name.Name);
                    foreach (string className in ClassNames)
                    {
                        module.DefineType(className, TypeAttributes.Public | TypeAttributes.Class).CreateType();
                    }
                }
                return standIn;
            };
        }
    }
}
