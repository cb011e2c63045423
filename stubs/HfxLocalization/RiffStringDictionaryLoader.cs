// Replacement for the maker's HfxLocalization RiffStringDictionaryLoader: reads a string table stored as a RIFF container of id/string chunks.
//
// Layout (all numbers little-endian):
//   "RIFF"  uint32 size of everything after this field
//   "STRD"  form type
//   chunks, each: 4-byte tag, uint32 size of the data, the data, one pad byte if the size is odd.
//     "STR " chunk data: int32 id, then the string in UTF-8 (size - 4 bytes, no terminator).
//     Chunks with any other tag are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HfxLocalization
{
    /// <summary>Parses a RIFF string dictionary and hands its entries to a sink in one batch.</summary>
    public class RiffStringDictionaryLoader
    {
        const string k_RiffTag = "RIFF";
        const string k_FormType = "STRD";
        const string k_StringTag = "STR ";

        readonly BinaryReader m_Reader;
        readonly Action<IEnumerable<KeyValuePair<int, string>>> m_AddItems;
        readonly string m_FilePath;

        public RiffStringDictionaryLoader(BinaryReader reader, Action<IEnumerable<KeyValuePair<int, string>>> addItems, string filePath)
        {
            m_Reader = reader;
            m_AddItems = addItems;
            m_FilePath = filePath;
        }

        /// <summary>Reads the container and hands every "STR " entry to the sink.</summary>
        public void Load()
        {
            if (ReadTag() != k_RiffTag)
            {
                throw new InvalidDataException(m_FilePath + " is not a RIFF file.");
            }
            long end = m_Reader.ReadUInt32() + m_Reader.BaseStream.Position;
            if (ReadTag() != k_FormType)
            {
                throw new InvalidDataException(m_FilePath + " is not a RIFF string dictionary (\"" + k_FormType + "\").");
            }

            end = Math.Min(end, m_Reader.BaseStream.Length);
            var entries = new List<KeyValuePair<int, string>>();
            while (m_Reader.BaseStream.Position + 8 <= end)
            {
                string tag = ReadTag();
                uint size = m_Reader.ReadUInt32();
                long next = m_Reader.BaseStream.Position + size + (size & 1);
                if (tag == k_StringTag)
                {
                    if (size < 4 || m_Reader.BaseStream.Position + size > end)
                    {
                        throw new InvalidDataException(m_FilePath + ": truncated \"" + k_StringTag + "\" chunk.");
                    }
                    int id = m_Reader.ReadInt32();
                    string text = Encoding.UTF8.GetString(m_Reader.ReadBytes((int)size - 4));
                    entries.Add(new KeyValuePair<int, string>(id, text));
                }
                m_Reader.BaseStream.Position = next;
            }

            m_AddItems(entries);
        }

        string ReadTag()
        {
            return Encoding.ASCII.GetString(m_Reader.ReadBytes(4));
        }
    }
}
