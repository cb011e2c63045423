/*
 * Packs values into a byte array and reads them back in the same order, using Photon's Protocol
 * serializer for each number; it also moves picture files through the multiplayer manager. Writing
 * starts with Serialize, continues with Add calls and ends with GetSerializedData. Reading starts
 * with Deserialize and then calls Extract once per value, in the order the values were added. All
 * state is static, so only one write and one read can be in progress at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

//this class in inteded to make sending data thru photon easier


public class PhotonHelper
{
    /// <summary>
    /// Write buffer replaced by each Serialize call; calling Add before the first Serialize fails
    /// because the list is still null.
    /// </summary>
    static List<byte> bytes;
    /// <summary>
    /// Scratch buffers reused by every Add call. Copy moves their bytes into the list, so reusing
    /// them does not change values already added.
    /// </summary>
    static byte[] intBuffer = new byte[4];
    static byte[] shortBuffer = new byte[2];
    static byte[] floatBuffer = new byte[4];
    static byte[] vectorBuffer = new byte[12];

    /// <summary>
    /// Read position and source array set by Deserialize; each Extract advances index past the
    /// bytes it consumed.
    /// </summary>
    static int index;
    static byte[] source;
    

    static private void Copy(byte[] buffer)
    {
        for (int i = 0; i < buffer.Length; i++)
        {
            bytes.Add(buffer[i]);
        }
    }

    //Serializing Data
    public static void Serialize()
    {
        bytes = new List<byte>();
    }

    public static byte[] GetSerializedData()
    {
        // Copies the list into a new array, so later Add calls do not change a result already
        // returned.
        byte[] buffer = new byte[bytes.Count];

        for (int i = 0; i < bytes.Count; i++)
        {
            buffer[i] = bytes[i];
        }

        return buffer;
    }

    

    public static void Add(float value)
    {
        int index = 0;
        byte[] buffer = floatBuffer;
        ExitGames.Client.Photon.Protocol.Serialize(value, buffer, ref index);
        Copy(buffer);
    }

    /// <summary>
    /// A bool takes two bytes, written as the short 1 or 0.
    /// </summary>
    public static void Add(bool value)
    {
        int index = 0;
        byte[] buffer = shortBuffer;
        ExitGames.Client.Photon.Protocol.Serialize(value ? (short)1 : (short)0, buffer, ref index);
        Copy(buffer);
    }

    public static void Add(short value)
    {
        int index = 0;
        byte[] buffer = shortBuffer;
        ExitGames.Client.Photon.Protocol.Serialize(value, buffer, ref index);
        Copy(buffer);
    }

    public static void Add(int value)
    {
        int index = 0;
        byte[] buffer = intBuffer;
        ExitGames.Client.Photon.Protocol.Serialize(value, buffer, ref index);
        Copy(buffer);
    }

    public static void Add(Vector3 value)
    {
        int index = 0;
        byte[] buffer = vectorBuffer;
        ExitGames.Client.Photon.Protocol.Serialize(value.x, buffer, ref index);
        ExitGames.Client.Photon.Protocol.Serialize(value.y, buffer, ref index);
        ExitGames.Client.Photon.Protocol.Serialize(value.z, buffer, ref index);
        Copy(buffer);
    }

    /// <summary>
    /// Each char is written as a 16-bit short, followed by a 0 terminator; for example, "ab" takes
    /// 2 * (2 + 1) = 6 bytes.
    /// </summary>
    public static void Add(string value)
    {
        int index = 0;
        byte[] buffer = new byte[2*(value.Length + 1)];

        for (int i = 0; i < value.Length; i++)
        {
            ExitGames.Client.Photon.Protocol.Serialize((short)value[i], buffer, ref index);
        }

        ExitGames.Client.Photon.Protocol.Serialize((short)0, buffer, ref index);

        Copy(buffer);
    }

    //Deserializing Data
    public static void Deserialize(byte[] _source)
    {
        index = 0;
        source = _source;

    }

    public static void Extract(out short value)
    {
        ExitGames.Client.Photon.Protocol.Deserialize(out value, source, ref index);
    }

    public static void Extract(out bool value)
    {
        short temp;
        ExitGames.Client.Photon.Protocol.Deserialize(out temp, source, ref index);
        // Only the value 1 reads as true; any other short reads as false.
        value = (temp == 1);
    }

    public static void Extract(out int value)
    {
        ExitGames.Client.Photon.Protocol.Deserialize(out value, source, ref index);
    }

    public static void Extract(out float value)
    {
        ExitGames.Client.Photon.Protocol.Deserialize(out value, source, ref index);
    }

    /// <summary>
    /// Reads x, y and z in the order Add(Vector3) wrote them, 12 bytes in all.
    /// </summary>
    public static void Extract(out Vector3 value)
    {
        value = Vector3.zero;
        ExitGames.Client.Photon.Protocol.Deserialize(out value.x, source, ref index);
        ExitGames.Client.Photon.Protocol.Deserialize(out value.y, source, ref index);
        ExitGames.Client.Photon.Protocol.Deserialize(out value.z, source, ref index);
    }

    public static void Extract(out string value)
    {
        value = string.Empty;
        short s = -1;

        // Reads shorts until it meets a 0, so a string containing a char with code 0 comes back
        // cut off at that char.
        while (s != 0)
        {
            ExitGames.Client.Photon.Protocol.Deserialize(out s, source, ref index);
            if (s != 0)
            {
                value += (char)s;
            }
        }
    }



   

    public static IEnumerator ReceivePicture()
    {
        MultiplayerManager.Instance.PrepareForData();

        // Yields one frame at a time until the manager reports the data complete; there is no
        // timeout.
        while (MultiplayerManager.Instance.CustomDataReady == false)
        {
            yield return 0;
        }
    }

    public static Texture2D GetPicture()
    {
        if( MultiplayerManager.Instance.CustomDataReady == true)
        {
            // Clearing the flag means each received picture is returned only once; later calls
            // return null until new data is ready.
            MultiplayerManager.Instance.CustomDataReady = false;

            // LoadImage resizes the texture to the decoded image, so the initial 2x2 size does not
            // limit the result.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(MultiplayerManager.Instance.CustomData);
            return texture;
        }

        return null;
    }

    public static void TransferPicture(string file, int chunkSize = 30000)
    {
        // Reads the whole file into memory and hands it to the manager with the chunk size, which
        // is 30000 by default.
        byte[] assetData = File.ReadAllBytes(file);
        MultiplayerManager.Instance.SendData(assetData, chunkSize);
    }
}
