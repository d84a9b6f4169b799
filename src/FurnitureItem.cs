/*
 * Holds one piece of furniture's name, type, position, placement flag and z-order, and writes them
 * to a binary stream one field at a time after a version number. Load reads the fields back in the
 * same order that Save writes them.
 */
using System.IO;
using UnityEngine;

public class FurnitureItem : SerializableData
{
    private const int VERSION = 5;

    public string type, name;
    public float positionX, positionY;
    public bool hasBeenPlaced;

    public int zOrder = -1;   

    public Vector2 GetPosition()
    {
        return new Vector2(positionX, positionY);
    }

    public override void Load(BinaryReader s)
    {
        int version = DeserializeInt(s);

        CheckVersion(version, 4, 5, "FurnitureItem");

        name = DeserializeString(s);
        positionX = DeserializeFloat(s);
        positionY = DeserializeFloat(s);
        type = DeserializeString(s);
        hasBeenPlaced = DeserializeBool(s);
        
        // Version 4 data ends after the placement flag, so zOrder is read only from version 5 or
        // later. Older records get -1, while Save always writes version 5 data that includes
        // zOrder.
        if (version > 4)
            zOrder = DeserializeInt(s);
        else
            zOrder = -1;
    }

    public override void Save(BinaryWriter s)
    {
        SerializeInt(s, VERSION);
        SerializeString(s, name);
        SerializeFloat(s, positionX);
        SerializeFloat(s, positionY);
        SerializeString(s, type);
        SerializeBool(s, hasBeenPlaced);
        SerializeInt(s, zOrder);
    }
}
