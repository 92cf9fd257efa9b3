/*
 * Finds every string-resource class, meaning those in the DE.LocalResources namespace plus
 * DE.Properties.Resources that have a static ResourceManager. It reads each static string property
 * and fails with the class and key name when one returns null. ReadingViewRes must be among the
 * classes found, so an empty match cannot pass unnoticed.
 */
using System;
using System.Linq;
using System.Reflection;
using DE.Model.Utils;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    public class ResourceTests
    {
        public ResourceTests()
        {
            WpfStandIn.Install();
        }

        [Fact]
        public void EveryStringResourceClassFindsEachOfItsKeys()
        {
            Type[] classes = LoadableTypes()
                .Where(t => t.Namespace == "DE.LocalResources" || t.FullName == "DE.Properties.Resources")
                .Where(t => t.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public) != null)
                .ToArray();
            Assert.Contains(classes, t => t.Name == "ReadingViewRes");

            foreach (Type type in classes)
            {
                foreach (PropertyInfo key in type.GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(p => p.PropertyType == typeof(string)))
                {
                    Assert.True(key.GetValue(null) != null, type.Name + "." + key.Name + " has no text");
                }
            }
        }

        /// <summary>
        /// The app's types that load without WPF.
        /// </summary>
        private static Type[] LoadableTypes()
        {
            try
            {
                // GetTypes throws ReflectionTypeLoadException when some types fail to load; the
                // loaded ones are kept from e.Types, where failures appear as null.
                return typeof(ModelUtils).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
