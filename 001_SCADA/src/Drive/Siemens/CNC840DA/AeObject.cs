/*
 * Wraps alarm-browsing attributes, categories and event types so that a list control can show them
 * and track which ones the user picked. AttributeObject and CategoryObject forward ID and Name to
 * an inner Ae.Attribute or Ae.Category instead of keeping their own values. The selection flag
 * lives only in the wrapper. A CategoryObject holds its attributes as an array of AttributeObject,
 * and an EventTypeObject holds its categories as an array of CategoryObject, which forms an event
 * type, category and attribute tree. Each ToString returns the text a list shows for that item.
 */
#region References

using System;
using SCADA.Drive.Siemens.CNC840DA.Ae;
#endregion

#region Utility
namespace SCADA.Drive.Siemens.CNC840DA
{
    #region AttributeObject
    /// <summary>
    /// effectue l'encapsulation des attributs.
    /// </summary>
    public class AttributeObject
    {
        /// <summary>
        /// Declaration et initialisation de l'attribut..
        /// </summary>
        private Ae.Attribute m_Attribute = new Ae.Attribute();
        /// <summary>
        /// Parametre "TRUE': l'attribut est selectionne, sinon non selectionne.
        /// </summary>
        private bool m_IsSelected;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="attribute">Attribut specifie</param>
        public AttributeObject(Ae.Attribute attribute)
        {
            // Replaces the empty instance made by the field initializer, so every property below
            // reads and writes the passed attribute.
            m_Attribute = attribute;
        }

        /// <summary>
        /// Constructeur par defaut.
        /// </summary>
        public AttributeObject()
        {
        }

        /// <summary>
        /// Renvoie et affecte l'ID de l'attribut..
        /// </summary>
        public int ID
        {
            get
            {
                // No value is stored here: ID, Name and DataType all go through m_Attribute, which
                // the parameterless constructor leaves as a new empty Ae.Attribute.
                return m_Attribute.ID;
            }
            set
            {
                m_Attribute.ID = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte le nom de l'attribut..
        /// </summary>
        public string Name
        {
            get
            {
                return m_Attribute.Name;
            }
            set
            {
                m_Attribute.Name = value;
            }
        }


        /// <summary>
        /// Renvoie et affecte le type de donnee l'attribut.
        /// </summary>
        public Type DataType
        {
            get
            {
                return m_Attribute.DataType;
            }
            set
            {
                m_Attribute.DataType = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte la selection.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // The flag is kept only in this wrapper and is never written into m_Attribute, so
                // it is false for every new wrapper until set.
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
            }
        }

        /// <summary>
        /// recupere le nom de l'attribut.
        /// </summary>
        /// <returns>Attribute</returns>
        public override string ToString()
        {
            // This is the text a list control displays for the attribute. With the parameterless
            // constructor it is whatever the new Ae.Attribute holds until Name is set.
            return m_Attribute.Name;
        }
    }
    #endregion

    #region CategoryObject
    /// <summary>
    /// effectue l'encapsulation des categories.
    /// </summary>
    public class CategoryObject
    {
        /// <summary>
        /// Declaration et initialisation de la categorie.
        /// </summary>
        private Ae.Category m_Category = new Ae.Category();
        /// <summary>
        /// Declaration de la liste des attributs.
        /// </summary>
        private AttributeObject[] m_AttributeList;
        /// <summary>
        /// Parametre "TRUE': la categorie est selectionnee, sinon non selectionnee.
        /// </summary>
        private bool m_IsSelected;

        /// <summary>
        /// Renvoie et affecte l'ID de la categorie.
        /// </summary>
        public int ID
        {
            get
            {
                // Forwards to m_Category, which the field initializer creates, so ID and Name work
                // even on an object that was just built.
                return m_Category.ID;
            }
            set
            {
                m_Category.ID = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte le nom de la categorie.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Category.Name;
            }
            set
            {
                m_Category.Name = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte la liste des attributs.
        /// </summary>
        public AttributeObject[] AttributeList
        {
            get
            {
                // Null until a list is assigned. The same array is returned, so changes to its
                // items show through this property.
                return m_AttributeList;
            }
            set
            {
                m_AttributeList = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte la selection.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // This is the selection of the category alone; it does not change IsSelected on
                // the attributes in AttributeList.
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
            }
        }

        /// <summary>
        /// recupere le nom de la categorie.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Goes through the Name property, so this is what a list shows for the category.
            return Name;
        }
    }
    #endregion

    #region EventTypeObject
    /// <summary>
    /// effectue l'encapsulation des types d'evenement.
    /// </summary>
    public class EventTypeObject
    {


        /// <summary>
        /// Declaration de la liste des categories.
        /// </summary>
        private CategoryObject[] m_CategoryList;
        /// <summary>
        /// Parametre "TRUE': le type d'evenement est selectionne, sinon non selectionne.
        /// </summary>
        private bool m_IsSelected;

        /// <summary>
        /// Declaration et initialisation du type d'evenement..
        /// </summary>
        private EventType m_EventType = EventType.All;
        /// <summary>
        /// Renvoie et affecte le type d'evenement.
        /// </summary>
        public SCADA.Drive.Siemens.CNC840DA.Ae.EventType EventType
        {
            get
            {
                // Starts as EventType.All because of the field initializer, so an object never
                // given a type reports All.
                return m_EventType;
            }
            set
            {
                m_EventType = value;
            }
        }
        /// <summary>
        /// Renvoie et affecte la selection.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
            }
        }

        /// <summary>
        /// Renvoie et affecte la liste des categories.
        /// </summary>
        public CategoryObject[] CategoryList
        {
            get
            {
                // Null until assigned, like AttributeList on CategoryObject.
                return m_CategoryList;
            }
            set
            {
                m_CategoryList = value;
            }
        }
        /// <summary>
        /// recupere le nom de type d'evenement.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Uses the enum member name as display text, for example "All" for the default value.
            return m_EventType.ToString();
        }
    }
    #endregion
}
#endregion
