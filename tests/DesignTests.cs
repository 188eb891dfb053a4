/*
 * Checks the type converters and the collection editor attached to description properties, used
 * the way a property grid uses them. Context passes the edited object and its property descriptor
 * and returns no services. Protected CollectionEditor members are reached through reflection to
 * drive the editor without opening a window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Xml;
using Example;
using Kernel.Description;
using Xunit;

namespace Kernel.Tests
{
    public class DesignTests
    {
        /// <summary>What a property grid hands to converters and editors</summary>
        private class Context : ITypeDescriptorContext
        {
            public Context(object aInstance, PropertyDescriptor aDescriptor)
            {
                Instance = aInstance;
                PropertyDescriptor = aDescriptor;
            }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public object GetService(Type serviceType) { return null; }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
        }

        [Fact]
        public void ConvertersOfTheDescriptionListAndMapTheirValues()
        {
            DataModel lModel = Program.ReadModel();
            Entity lSection = lModel.Entities["Section"];
            PropertyDescriptor lSort = TypeDescriptor.GetProperties(lSection)["SortAttribute"];
            Context lContext = new Context(lSection, lSort);
            // The standard values start with "(none)", followed by Section's attribute names in
            // order.
            Assert.Equal(new object[] { "(none)", "Position", "Length" }, System.Linq.Enumerable.Cast<object>(lSort.Converter.GetStandardValues(lContext)));
            // Conversion maps a name to the very same Attribute instance, and "(none)" to null and
            // back.
            Assert.Same(lSection.Attributes["Length"], lSort.Converter.ConvertFrom(lContext, null, "Length"));
            Assert.Null(lSort.Converter.ConvertFrom(lContext, null, "(none)"));
            Assert.Equal("(none)", lSort.Converter.ConvertTo(lContext, null, null, typeof(string)));

            Kernel.Description.Attribute lLength = lSection.Attributes["Length"];
            PropertyDescriptor lDomain = TypeDescriptor.GetProperties(lLength)["Domain"];
            Assert.Equal(new object[] { "(none)", "Length" }, System.Linq.Enumerable.Cast<object>(lDomain.Converter.GetStandardValues(new Context(lLength, lDomain))));
            Assert.Same(lModel.Domains["Length"], lDomain.Converter.ConvertFrom(new Context(lLength, lDomain), null, "Length"));

            PropertyDescriptor lVersion = TypeDescriptor.GetProperties(lModel)["DataSourceVersion"];
            Assert.Equal("1.0.0.0", lVersion.Converter.ConvertToString(lModel.DataSourceVersion));
            // The converter turns the string "2.1" into Version(2, 1) before the value is set.
            lVersion.SetValue(lModel, lVersion.Converter.ConvertFrom("2.1"));
            Assert.Equal(new Version(2, 1), lModel.DataSourceVersion);
        }

        [Fact]
        public void DictionaryEditorOfCheckDataEditsTheEntries()
        {
            Check lCheck = Program.ReadModel().Entities["Pipe"].Attributes["Length"].Checks["LengthBounds"];
            PropertyDescriptor lData = TypeDescriptor.GetProperties(lCheck)["Data"];
            CollectionEditor lEditor = (CollectionEditor)lData.GetEditor(typeof(UITypeEditor));
            // without an editor service no window opens: the editor only takes the property's settings
            lEditor.EditValue(new Context(lCheck, lData), new Context(lCheck, lData), lCheck.Data);

            BindingFlags lFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The check starts with three entries: MinValue, MaxValue and BoundsRule.
            List<object> lItems = new List<object>((object[])typeof(CollectionEditor).GetMethod("GetItems", lFlags).Invoke(lEditor, new object[] { lCheck.Data }));
            Assert.Equal(3, lItems.Count);
            PropertyDescriptorCollection lProperties = TypeDescriptor.GetProperties(lItems[0]);
            Assert.Equal("MinValue", lProperties["Key"].GetValue(lItems[0]));
            Assert.Equal("MinValue", typeof(CollectionEditor).GetMethod("GetDisplayText", lFlags).Invoke(lEditor, new[] { lItems[0] }));
            Assert.Equal("0", lProperties["Value"].GetValue(lItems[0]));
            // The key converter rejects a name containing a space with an XmlException.
            Assert.Throws<XmlException>(() => lProperties["Key"].Converter.ConvertFrom("no name"));

            object lNew = typeof(CollectionEditor).GetMethod("CreateInstance", lFlags).Invoke(lEditor, new object[] { lItems[0].GetType() });
            // A newly created entry starts with an empty string as its value.
            Assert.Equal("", TypeDescriptor.GetProperties(lNew)["Value"].GetValue(lNew));
            lProperties["Key"].SetValue(lNew, lProperties["Key"].Converter.ConvertFrom("Step"));
            lProperties["Value"].SetValue(lNew, "5");
            // Two items with the same key make SetItems throw; reflection wraps the exception in a
            // TargetInvocationException, and Data keeps its three entries.
            Assert.Throws<TargetInvocationException>(() => typeof(CollectionEditor).GetMethod("SetItems", lFlags).Invoke(lEditor, new object[] { lCheck.Data, new[] { lItems[1], lItems[1] } }));
            Assert.Equal(3, lCheck.Data.Count);
            lItems.RemoveAt(0);
            lItems.Add(lNew);
            // After MinValue is dropped and the new entry appended, the keys follow the order of
            // the array: MaxValue, BoundsRule, Step.
            typeof(CollectionEditor).GetMethod("SetItems", lFlags).Invoke(lEditor, new object[] { lCheck.Data, lItems.ToArray() });
            Assert.Equal(new[] { "MaxValue", "BoundsRule", "Step" }, lCheck.Data.Keys);
            Assert.Equal("5", lCheck.Data["Step"]);
        }
    }
}
