/*
 * Serializable base type that records, on write, the version of the assembly defining the object's
 * runtime type and restores it on read, or null if absent.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Library
{
    [Serializable()]
    public class UserSerialize : ISerializable
    {
        #region Version
        private Version _version; 
        
        public Version Version
        {
            get { return _version; }
        }
        #endregion

        #region Serialize
        /// <summary>
        /// Virtual so derived types can add keys; an override must call this method for the
        /// _version entry to be written.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            _version = AssemblyName.GetAssemblyName(Assembly.GetAssembly(GetType()).Location).Version;
            info.AddValue("_version", Version);
        }
        public UserSerialize() { }
        protected UserSerialize(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // The placeholder makes Version.GetType() callable, and any read failure leaves
                // _version null.
                _version = new Version();
                _version = (Version)info.GetValue("_version", Version.GetType());
            }
            catch
            {
                _version = null;
            }
        }
        #endregion
    }
}
