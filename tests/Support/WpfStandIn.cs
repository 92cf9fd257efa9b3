// Test stand-in: WPF's PresentationCore and PresentationFramework do not exist under Mono. Some
// model classes keep fields of WPF types (for example ModelUtils' banner BitmapImages, the print
// proxy's PrintDialog), which Mono must resolve before any member of the class runs. This hands
// Mono empty in-memory assemblies holding just those types (and the few members that run while the
// model is set up, with empty bodies), so the model's plain rules can run; nothing of WPF works here.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace DE.Tests.Support
{
    public static class WpfStandIn
    {
        /// <summary>
        /// "assembly|type|members": a type starting with "struct " is a value type; members are
        /// ".ctor" or "set_Name", each with the one parameter type given after a colon, or none.
        /// </summary>
        private static readonly string[] Types =
        {
            "PresentationCore|System.Windows.Media.Imaging.BitmapImage|",
            "PresentationCore|System.Windows.Media.ImageSource|",
            "PresentationFramework|System.Windows.Controls.PrintDialog|set_UserPageRangeEnabled:System.Boolean",
            "PresentationFramework|struct System.Windows.Thickness|.ctor:System.Double",
            "PresentationCore|System.Windows.Documents.DocumentPaginator|",
            "PresentationCore|System.Windows.Media.Typeface|",
            "PresentationCore|System.Windows.Media.Imaging.WriteableBitmap|",
            "PresentationCore|struct System.Windows.Media.PixelFormat|",
            "PresentationFramework|struct System.Windows.Controls.PageRange|",
        };

        private static bool installed;
        private static readonly Dictionary<string, AssemblyBuilder> standIns = new Dictionary<string, AssemblyBuilder>();

        /// <summary>
        /// Test classes run in parallel, so the first caller builds the assemblies and installs, and
        /// the others wait for it.
        /// </summary>
        public static void Install()
        {
            lock (standIns)
            {
                if (!installed && Type.GetType("Mono.Runtime") != null)
                {
                    foreach (string entry in Types)
                    {
                        string assembly = entry.Split('|')[0];
                        if (!standIns.ContainsKey(assembly))
                        {
                            standIns[assembly] = Build(new AssemblyName(assembly + ", Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"));
                        }
                    }
                    AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                    {
                        AssemblyBuilder standIn;
                        return standIns.TryGetValue(new AssemblyName(e.Name).Name, out standIn) ? standIn : null;
                    };
                }
                installed = true;
            }
        }

        private static AssemblyBuilder Build(AssemblyName name)
        {
            AssemblyBuilder standIn = null;
            ModuleBuilder module = null;
            foreach (string entry in Types)
            {
                string[] parts = entry.Split('|');
                if (parts[0] != name.Name)
                {
                    continue;
                }
                if (standIn == null)
                {
                    standIn = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
                    module = standIn.DefineDynamicModule(name.Name);
                }
                bool isStruct = parts[1].StartsWith("struct ");
                TypeBuilder type = isStruct
                    ? module.DefineType(parts[1].Substring(7), TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType))
                    : module.DefineType(parts[1], TypeAttributes.Public | TypeAttributes.Class);
                if (!isStruct)
                {
                    type.DefineDefaultConstructor(MethodAttributes.Public);
                }
                foreach (string member in parts[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] sig = member.Split(':');
                    Type[] args = sig.Length > 1 ? new[] { Type.GetType(sig[1]) } : Type.EmptyTypes;
                    ILGenerator il = sig[0] == ".ctor"
                        ? type.DefineConstructor(MethodAttributes.Public, CallingConventions.HasThis, args).GetILGenerator()
                        : type.DefineMethod(sig[0], MethodAttributes.Public | MethodAttributes.SpecialName, null, args).GetILGenerator();
                    il.Emit(OpCodes.Ret);
                }
                type.CreateType();
            }
            return standIn;
        }
    }
}
