using System.ComponentModel;
using System.Xml;
using C1.Framework;

#pragma warning disable 1591

namespace C1.Win.InputPanel
{
    /// <summary>
    /// Defines the methods that implements xml serialization of the object.
    /// </summary>
    public interface IInputXmlSerializable
    {
        /// <summary>
        /// Loads layout from the XmlNode.
        /// </summary>
        /// <param name="node">XmlNode that contains the layout information to load.</param>
        void Load(XmlNode node);

        /// <summary>
        /// Saves layout to the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter used to save layout information.</param>
        void Save(XmlWriter writer);
    } 

    /// <summary>
    /// Defines the means to get supported parameter values from the component.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IInputComponent
    {
        /// <summary>
        /// Gets a value indicating whether the component is initializing.
        /// </summary>
        bool Initializing { get; }

        /// <summary>
        /// Gets the IContainer that contains the Component.
        /// </summary>
        IContainer Container { get; }

        /// <summary>
        /// Returns the collection of all components that are children of this particular component.
        /// </summary>
        /// <returns>The list of all components that it contains.</returns>
        InputComponentCollection GetComponents();

        /// <summary>
        /// Returns the elements of this component.
        /// </summary>
        /// <returns>The list of all elements that this component has.</returns>
        ElementList GetElements();
        
        /// <summary>
        /// Returns the available new type of this component.
        /// </summary>
        /// <returns>The list of all new types that this component can have.</returns>
        NewItemType[] GetEditorNewItemTypes();
        
        /// <summary>
        /// Returns the index of the default new type in the list.
        /// </summary>
        /// <returns>The index of the default new type in the list.</returns>
        int GetDefaultNewTypeIndex();

        /// <summary>
        /// Gets the caption of the component.
        /// </summary>
        /// <returns>The text of the component</returns>
        string GetEditorCaption();
    }

}
