/*
 * Wraps the byte image of a Windows CE property value and reads or writes its fields in place with
 * BitConverter at fixed offsets. The layout is a 4-byte ID at 0, a 2-byte length at 4, 2-byte
 * flags at 6 and the data slot at 8. Implicit conversions let an instance stand in for its byte
 * array and back, sharing that array rather than copying it.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenNETCF.WindowsCE.POOM
{
    internal class CEPROPVAL
    {
        const int PROPID_OFFSET = 0;
        const int DATALEN_OFFSET = 4;
        const int FLAGS_OFFSET = 6;
        const int DATA_OFFSET = 8;

        public enum InternalType
        {
            INT = 0,
            STRING = 1
                
        }

        InternalType m_internalType = InternalType.INT;

        public static implicit operator byte[] (CEPROPVAL pv)
        {
            return pv.m_bytes;
        }

        public static implicit operator CEPROPVAL (byte[] data)
        {
            return new CEPROPVAL(data);
        }

        /// <summary>
        /// Sixteen bytes by default. The byte[] constructor replaces this with the caller's array,
        /// so property writes change that array directly.
        /// </summary>
        byte [] m_bytes = new byte[16];

        public CEPROPVAL()
        {
            
        }

        public CEPROPVAL(byte [] data)
        {
            m_bytes = data;
        }

        public int PropertyID
        {
            get { return BitConverter.ToInt32(m_bytes, PROPID_OFFSET); } 
            set { BitConverter.GetBytes(value).CopyTo(m_bytes, PROPID_OFFSET); } 
        }

        public short DataLength
        {
            get { return BitConverter.ToInt16(m_bytes, DATALEN_OFFSET); }
             
            set { BitConverter.GetBytes(value).CopyTo(m_bytes, DATALEN_OFFSET); } 
        }

        public short Flags
        {
            get { return BitConverter.ToInt16(m_bytes, FLAGS_OFFSET); }
            set { BitConverter.GetBytes(value).CopyTo(m_bytes, FLAGS_OFFSET); } 
        }

        /// <summary>
        /// Starts as INT and decides how Data reads the slot at offset 8.
        /// </summary>
        public InternalType DataType
        {
            get {return m_internalType;}
        }

        public object Data
        {
            get
            {
                switch (DataType)
                {
                    case InternalType.INT:
                        // For INT the slot holds the value itself; for STRING it holds a 32-bit
                        // pointer to a Unicode string.
                        return BitConverter.ToInt32(m_bytes, DATA_OFFSET);
                    case InternalType.STRING:
                        return System.Runtime.InteropServices.Marshal.PtrToStringUni(
                            new IntPtr(BitConverter.ToInt32(this.m_bytes, DATA_OFFSET)));
                    default:
                        return null;
                }
            }
            set
            {
                switch (value.GetType().Name)
                {
                    case "Int32":
                    case "UInt32":
                        BitConverter.GetBytes((int)value).CopyTo(m_bytes, DATA_OFFSET);
                        DataLength = 4;
                        break;

                    case "String":
                        // The string is copied into a newly allocated BSTR and only its pointer is
                        // stored. DataLength records the character count, so "abc" gives 3.
                        BitConverter.GetBytes(Marshal.StringToBSTR((string)value).ToInt32()).CopyTo(m_bytes, DATA_OFFSET);
                        DataLength = (short)((string)value).Length;
                        break;

                    default:
                        // Any other type throws before anything is written, leaving the buffer
                        // unchanged.
                        throw new ArgumentException("Unsupported data type");
                }
            }
        }
    }
}
