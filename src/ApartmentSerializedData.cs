/*
 * Keeps an apartment's furniture in a string-keyed dictionary of FurnitureItem records, and reads
 * or writes it as a version number followed by that dictionary.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ApartmentSerializedData : SerializableData
{
    private const int VERSION = 3;

    public Dictionary<string, FurnitureItem> furniture;

    public ApartmentSerializedData()
    {
        furniture = new Dictionary<string, FurnitureItem>();
    }

    public override void Load(BinaryReader s)
    {
        int version = DeserializeInt(s);

        // Both bounds passed here are 3, while FurnitureItem passes 4 and 5.
        CheckVersion(version, 3, 3, "ApartmentSerializedData");

        furniture = DeserializeStringSDDict<FurnitureItem>(s);
    }

    public override void Save(BinaryWriter s)
    {
        SerializeInt(s, VERSION);
        SerializeStringSDDict(s, furniture);
    }
}
