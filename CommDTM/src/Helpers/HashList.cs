using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace CommDTM.Helpers
{
    [Serializable]
    public class KeyPropertyNotFoundException : Exception
    {
        public KeyPropertyNotFoundException()
        {
        }

        public KeyPropertyNotFoundException(string message) : base(message)
        {
        }

        public KeyPropertyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected KeyPropertyNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class WrongKeyPropertyTypeException : Exception
    {
        public WrongKeyPropertyTypeException()
        {
        }

        public WrongKeyPropertyTypeException(string message) : base(message)
        {
        }

        public WrongKeyPropertyTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected WrongKeyPropertyTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A key/value collection that allows for fast key lookups by
    /// specifying the name of a property of <typeparamref name="TValue"/> to be used as key.
    /// Only properties of type <typeparamref name="TKey"/> can be chosen.
    /// </summary>
    /// <typeparam name="TKey">Data type of the key</typeparam>
    /// <typeparam name="TValue">Data type of the value</typeparam>
    [Serializable]
    public class HashList<TKey, TValue> : KeyedCollection<TKey, TValue>
    {
        /// <summary>
        /// The key property is resolved once by reflection in the constructor and then read for
        /// every item in GetKeyForItem.
        /// </summary>
        private readonly PropertyInfo prop;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyName">Name of a property of the value used as key</param>
        /// <exception cref="KeyPropertyNotFoundException">
        /// <paramref name="propertyName"/> does not exist</exception>
        /// <exception cref="WrongKeyPropertyTypeException">property type does not match expected type</exception>
        public HashList(string propertyName) : this(propertyName, null) { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyName">Name of a property of the value used as key in the dictionary</param>
        /// <param name="values">Initial values added to the list</param>
        /// <exception cref="KeyPropertyNotFoundException">
        /// <paramref name="propertyName"/> does not exist</exception>
        /// <exception cref="WrongKeyPropertyTypeException">property type does not match expected type</exception>
        public HashList(string propertyName, TValue[] values)
        {
            // GetProperty(string) finds only public properties, so a non-public property name ends
            // in KeyPropertyNotFoundException.
            prop = typeof(TValue).GetProperty(propertyName);
            if (prop == null)
            {
                throw new KeyPropertyNotFoundException(string.Format("Property '{0}' cannot be found in type '{1}'", propertyName, typeof(TValue)));
            }

            // The type must match exactly. A convertible or derived type, such as int for a long
            // key, is rejected, which keeps the cast in GetKeyForItem from failing.
            if (prop.PropertyType != typeof(TKey))
            {
                throw new WrongKeyPropertyTypeException(string.Format("Property '{0}' of type '{1}' is expected to be of type '{2}'.", propertyName, typeof(TValue), typeof(TKey)));
            }

            // A null array leaves the collection empty. Items go through Add, so a duplicate key
            // throws ArgumentException.
            foreach (TValue item in values ?? Enumerable.Empty<TValue>())
            {
                Add(item);
            }
        }

        /// <summary>
        /// Gets the value to use as key for the given item
        /// </summary>
        /// <param name="item">Item to extract key from</param>
        /// <returns>Value used as key</returns>
        protected override TKey GetKeyForItem(TValue item)
        {
            // The key is taken when the item is inserted. If the property changes afterwards,
            // lookups keep the old key unless ChangeItemKey is called.
            return (TKey)prop.GetValue(item);
        }

        /// <summary>
        /// converts this into a list
        /// </summary>
        /// <returns><see cref="List{TValue}"/> based on this collection</returns>
        public List<TValue> ToList()
        {
            // Returns a copy in insertion order. Changing the list does not change this
            // collection.
            return new List<TValue>(Items);
        }
    }
}
