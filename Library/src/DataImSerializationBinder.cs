/*
 * Redirects type names found in serialized data to the current record classes, accepting either
 * the Library or the PDU_01 namespace prefix, and resolves every name, mapped or not, inside the
 * assembly that contains this binder.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Library
{
    public sealed class DataImSerializationBinder : SerializationBinder
    {
        /// <summary>
        /// Only typeName is used here and the incoming assemblyName is ignored. Each pair of case
        /// labels sends both prefixes to the same class. The record types move into Library.DataIm,
        /// while PDUFlashSlot stays at Library.PDUFlashSlot.
        /// </summary>
        public override System.Type BindToType(string assemblyName,string typeName)
        {
            // The full name of the assembly running this code, used to qualify whatever name the
            // switch leaves.
            string assemblyLibrary = Assembly.GetExecutingAssembly().FullName;
            switch(typeName)
            {
                case "Library.EmergencyRecord":
                case "PDU_01.EmergencyRecord":
                    typeName="Library.DataIm.EmergencyRecord";
                    break;
                case "Library.ChangeRecord":
                case "PDU_01.ChangeRecord":
                    typeName="Library.DataIm.ChangeRecord";
                    break;
                case "Library.CommandRecord":
                case "PDU_01.CommandRecord":
                    typeName="Library.DataIm.CommandRecord";
                    break;
                case "Library.Emergency":
                case "PDU_01.Emergency":
                    typeName="Library.DataIm.Emergency";
                    break;
                case "Library.EventMsp":
                case "PDU_01.EventMsp":
                    typeName="Library.DataIm.EventMsp";
                    break;
                case "Library.Preemergency":
                case "PDU_01.Preemergency":
                    typeName="Library.DataIm.Preemergency";
                    break;
                case "Library.RecoveryRecord":
                case "PDU_01.RecoveryRecord":
                    typeName="Library.DataIm.RecoveryRecord";
                    break;
                case "Library.TotalEmergency":
                case "PDU_01.TotalEmergency":
                    typeName="Library.DataIm.TotalEmergency";
                    break;
                case "Library.TotalEmergencyMonth":
                case "PDU_01.TotalEmergencyMonth":
                    typeName = "Library.DataIm.TotalEmergencyMonth";
                    break;
                case "Library.PDUFlashSlot":
                case "PDU_01.PDUFlashSlot":
                    typeName = "Library.PDUFlashSlot";
                    break;
            }

            // For example, PDU_01.ChangeRecord becomes "Library.DataIm.ChangeRecord, " followed by
            // this assembly's full name. Names that match no case keep their text. Type.GetType
            // returns null when the qualified name cannot be found.
            return System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyLibrary));
        }
    }
}
