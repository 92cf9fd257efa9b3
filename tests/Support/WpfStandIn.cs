// Test stand-in: WPF's PresentationCore and PresentationFramework do not exist under Mono. Some
// model classes keep fields of WPF types (for example ModelUtils' banner BitmapImages, the print
// proxy's PrintDialog), which Mono must resolve before any member of the class runs. This hands
// Mono empty in-memory assemblies holding just those types (and the few members that run while the
// model and the library window's view model are set up, with empty bodies), so the model's plain
// rules can run; nothing of WPF works here but the filter of a collection's default view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DE.Tests.Support
{
    public static class WpfStandIn
    {
        private const string CollectionViewInterface = "System.ComponentModel.ICollectionView, WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35";

        /// <summary>
        /// "assembly|type|members": a type starting with "struct " is a value type, with
        /// "interface " an interface; members are ".ctor" or a method ("static " first if static),
        /// with the parameter types after a colon, comma-separated, and the result type after "=".
        /// A method returns its result type's default, or what this class's public static method of
        /// the same name returns for its one argument.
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
            // The library window's view model: its sort list, default view, high-contrast check and
            // shelf menu separator.
            "PresentationFramework|System.Windows.Data.CollectionView|.ctor:System.Collections.IEnumerable",
            "PresentationFramework|System.Windows.Data.CollectionViewSource|static GetDefaultView:System.Object=" + CollectionViewInterface,
            "PresentationFramework|System.Windows.SystemParameters|static get_HighContrast=System.Boolean",
            "PresentationFramework|System.Windows.SystemColors|static get_ControlColor=System.Windows.Media.Color",
            "PresentationCore|struct System.Windows.Media.Color|",
            "PresentationFramework|System.Windows.Controls.Separator|",
            // The main window, which the view model shows after the first load, and the types its
            // fields and overrides name.
            "PresentationFramework|System.Windows.Window|Show",
            "PresentationCore|System.Windows.SizeChangedInfo|",
            "PresentationFramework|interface System.Windows.Markup.IStyleConnector|Connect:System.Int32,System.Object",
            "PresentationFramework|System.Windows.Controls.UserControl|",
            "PresentationFramework|System.Windows.Controls.ListBox|",
            "PresentationFramework|System.Windows.Controls.ListView|",
            "PresentationFramework|System.Windows.Controls.ComboBox|",
            "PresentationFramework|System.Windows.Controls.MenuItem|",
            "PresentationFramework|System.Windows.Documents.Adorner|",
            "PresentationFramework|System.Windows.Controls.Canvas|",
            "PresentationFramework|System.Windows.Controls.ColumnDefinition|",
            "PresentationFramework|System.Windows.Controls.DockPanel|",
            "PresentationFramework|System.Windows.Controls.Grid|",
            "PresentationFramework|System.Windows.Controls.GridViewColumn|",
            "PresentationFramework|System.Windows.Controls.Primitives.ToggleButton|",
            "PresentationFramework|System.Windows.Controls.ScrollViewer|",
            "PresentationFramework|System.Windows.Controls.TextBlock|",
            "PresentationFramework|System.Windows.Controls.GridViewColumnHeader|",
            "PresentationFramework|System.Windows.Controls.ListBoxItem|",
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
                bool isInterface = parts[1].StartsWith("interface ");
                TypeBuilder type = isStruct
                    ? module.DefineType(parts[1].Substring(7), TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType))
                    : isInterface
                    ? module.DefineType(parts[1].Substring(10), TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract)
                    : module.DefineType(parts[1], TypeAttributes.Public | TypeAttributes.Class);
                if (!isStruct && !isInterface)
                {
                    type.DefineDefaultConstructor(MethodAttributes.Public);
                }
                foreach (string member in parts[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    bool isStatic = member.StartsWith("static ");
                    string[] ret = member.Substring(isStatic ? 7 : 0).Split(new[] { '=' }, 2);
                    string[] sig = ret[0].Split(':');
                    Type[] args = sig.Length > 1 ? sig[1].Split(',').Select(n => Type.GetType(n)).ToArray() : Type.EmptyTypes;
                    Type result = ret.Length > 1 ? Type.GetType(ret[1]) ?? standIns.Values.Select(a => a.GetType(ret[1])).First(t => t != null) : null;
                    if (isInterface)
                    {
                        type.DefineMethod(sig[0], MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot, result, args);
                        continue;
                    }
                    ILGenerator il = sig[0] == ".ctor"
                        ? type.DefineConstructor(MethodAttributes.Public, CallingConventions.HasThis, args).GetILGenerator()
                        : type.DefineMethod(sig[0], MethodAttributes.Public | MethodAttributes.SpecialName | (isStatic ? MethodAttributes.Static : 0), result, args).GetILGenerator();
                    MethodInfo forward = typeof(WpfStandIn).GetMethod(sig[0]);
                    if (forward != null)
                    {
                        il.Emit(OpCodes.Ldarg_0);
                        il.Emit(OpCodes.Call, forward);
                        il.Emit(OpCodes.Castclass, result);
                    }
                    else if (result != null)
                    {
                        il.Emit(OpCodes.Ldloc, il.DeclareLocal(result));
                    }
                    il.Emit(OpCodes.Ret);
                }
                type.CreateType();
            }
            return standIn;
        }

        /// <summary>
        /// CollectionViewSource.GetDefaultView: a view of the collection that runs a Filter it is
        /// given over the items at once, as WPF's view does when it refreshes; nothing else works.
        /// </summary>
        public static object GetDefaultView(object source)
        {
            return new DefaultView((IEnumerable)source).GetTransparentProxy();
        }

        private class DefaultView : RealProxy
        {
            private readonly IEnumerable source;

            public DefaultView(IEnumerable source) : base(Type.GetType(CollectionViewInterface))
            {
                this.source = source;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                Predicate<object> filter = call.MethodName == "set_Filter" ? (Predicate<object>)call.Args[0] : null;
                foreach (object item in filter != null ? source : new object[0])
                {
                    filter(item);
                }
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
