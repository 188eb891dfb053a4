/*
 * Property-grid editor of a Dictionary<TKey, TValue>: the entries are shown as
 * EditableKeyValuePair items in the standard collection editor, a new entry gets its key and
 * value from DefaultProvider<T>, and the edited entries are written back to the dictionary.
 * GenericDictionaryEditorAttribute on the property gives the title and the types that the Key
 * and Value descriptors use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Kernel.Design
{
    /// <summary>
    /// Read by GenericDictionaryEditor.EditValue from the edited property's descriptor, and then
    /// passed to every EditableKeyValuePair the editor creates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GenericDictionaryEditorAttribute : Attribute
    {
        /// <summary>
        /// When this is null, the caption from the base collection form is kept.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// A converter type must derive from TypeConverter and an attribute provider type must
        /// derive from AttributeProvider, or the casts in KeyValueDescriptor throw. All three types
        /// are built with Activator.CreateInstance, so each needs a public parameterless
        /// constructor.
        /// </summary>
        public Type KeyConverterType { get; set; }
        public Type KeyEditorType { get; set; }
        public Type KeyAttributeProviderType { get; set; }

        public Type ValueConverterType { get; set; }
        public Type ValueEditorType { get; set; }
        public Type ValueAttributeProviderType { get; set; }
    }

    /// <summary>
    /// Wraps the descriptor of Key or Value with the converter, editor and attributes named by
    /// GenericDictionaryEditorAttribute; a type left null keeps the wrapped descriptor's own.
    /// </summary>
    public class KeyValueDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor m_Descriptor;
        private Type m_ConverterType;
        private Type m_EditorType;
        private Type m_AttributeProviderType;

        public KeyValueDescriptor(PropertyDescriptor descriptor, Type converterType, Type editorType, Type attributeProviderType)
            : base(descriptor)
        {
            m_Descriptor = descriptor;
            m_ConverterType = converterType;
            m_EditorType = editorType;
            m_AttributeProviderType = attributeProviderType;
        }

        /// <summary>
        /// A new converter is created on each read and never cached.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                if (m_ConverterType != null)
                    return (TypeConverter)Activator.CreateInstance(m_ConverterType);
                return m_Descriptor.Converter;
            }
        }

        /// <summary>
        /// The configured editor is used only when the requested base type accepts it. For example,
        /// an editor deriving from UITypeEditor is returned for typeof(UITypeEditor); any other
        /// request falls back to the wrapped descriptor.
        /// </summary>
        public override object GetEditor(Type editorBaseType)
        {
            if (m_EditorType != null && editorBaseType.IsAssignableFrom(m_EditorType))
                return Activator.CreateInstance(m_EditorType);
            return m_Descriptor.GetEditor(editorBaseType);
        }

        /// <summary>
        /// The provider's attributes, taken for PropertyType, replace the wrapped descriptor's
        /// attributes entirely rather than adding to them.
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                if (m_AttributeProviderType != null)
                    return ((AttributeProvider)Activator.CreateInstance(m_AttributeProviderType)).GetAttributes(PropertyType);
                return m_Descriptor.Attributes;
            }
        }

        /// <summary>
        /// All other members pass straight to the wrapped descriptor, so values are read and
        /// written on the same component.
        /// </summary>
        public override Type ComponentType { get { return m_Descriptor.ComponentType; } }
        public override bool IsReadOnly { get { return m_Descriptor.IsReadOnly; } }
        public override Type PropertyType { get { return m_Descriptor.PropertyType; } }
        public override bool CanResetValue(object component) { return m_Descriptor.CanResetValue(component); }
        public override object GetValue(object component) { return m_Descriptor.GetValue(component); }
        public override void ResetValue(object component) { m_Descriptor.ResetValue(component); }
        public override void SetValue(object component, object value) { m_Descriptor.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return m_Descriptor.ShouldSerializeValue(component); }
    }

    public class GenericDictionaryEditor<TKey, TValue> : CollectionEditor
    {
        /// <summary>
        /// Starts as an attribute with every member null, so a property without
        /// GenericDictionaryEditorAttribute still gets the standard caption and plain Key and Value
        /// descriptors.
        /// </summary>
        private GenericDictionaryEditorAttribute m_EditorAttribute = new GenericDictionaryEditorAttribute();

        public GenericDictionaryEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// The attribute is looked up before base.EditValue opens the form. Once found, it stays in
        /// the field, so a later call whose property has no attribute reuses it.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.PropertyDescriptor != null)
            {
                GenericDictionaryEditorAttribute lAttribute = context.PropertyDescriptor.Attributes[typeof(GenericDictionaryEditorAttribute)] as GenericDictionaryEditorAttribute;
                if (lAttribute != null)
                    m_EditorAttribute = lAttribute;
            }
            return base.EditValue(context, provider, value);
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm lForm = base.CreateCollectionForm();
            if (m_EditorAttribute.Title != null)
                lForm.Text = m_EditorAttribute.Title;
            return lForm;
        }

        /// <summary>
        /// Gives the form's item type.
        /// </summary>
        protected override Type CreateCollectionItemType()
        {
            return typeof(EditableKeyValuePair<TKey, TValue>);
        }

        /// <summary>
        /// Ignores itemType. The key and value of a new entry come from DefaultProvider, so an
        /// entry added and left unchanged is saved with that default key.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            return new EditableKeyValuePair<TKey, TValue>(new DefaultProvider<TKey>().GetDefault(DefaultUsage.Key),
                new DefaultProvider<TValue>().GetDefault(DefaultUsage.Value), m_EditorAttribute);
        }

        /// <summary>
        /// Each dictionary entry is copied into a wrapper, so editing keys in the form does not
        /// touch the dictionary until SetItems runs.
        /// </summary>
        protected override object[] GetItems(object editValue)
        {
            List<object> lItems = new List<object>();
            foreach (KeyValuePair<TKey, TValue> lPair in (IDictionary<TKey, TValue>)editValue)
                lItems.Add(new EditableKeyValuePair<TKey, TValue>(lPair.Key, lPair.Value, m_EditorAttribute));
            return lItems.ToArray();
        }

        /// <summary>
        /// A null key shows as an empty string, because Convert.ToString(object) returns
        /// string.Empty for null.
        /// </summary>
        protected override string GetDisplayText(object value)
        {
            return Convert.ToString(((EditableKeyValuePair<TKey, TValue>)value).Key);
        }

        /// <summary>A repeated key throws before the dictionary is changed</summary>
        protected override object SetItems(object editValue, object[] value)
        {
            // All entries are collected into a scratch dictionary first. For keys "a", "b", "a",
            // the third Add throws ArgumentException, and a null key throws ArgumentNullException;
            // either way, Clear has not yet run, so the original entries survive.
            IDictionary<TKey, TValue> lDictionary = (IDictionary<TKey, TValue>)editValue;
            Dictionary<TKey, TValue> lEdited = new Dictionary<TKey, TValue>();
            foreach (EditableKeyValuePair<TKey, TValue> lPair in value)
                lEdited.Add(lPair.Key, lPair.Value);
            // The same dictionary instance is cleared, refilled and returned, so anything holding
            // a reference to it sees the edited entries.
            lDictionary.Clear();
            foreach (KeyValuePair<TKey, TValue> lPair in lEdited)
                lDictionary.Add(lPair);
            return lDictionary;
        }
    }
}
