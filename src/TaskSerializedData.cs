/*
 * Persists a task's state, start and end reward indices and isNew flag as a versioned binary
 * record. Save writes the version first and then the fields in a fixed order, and Load must read
 * them back in the same order.
 */
using System.IO;

public class TaskSerializedData : SerializableData {

    const int VERSION = 1;

    public TaskState state;

    public int startRewardIndex;
    public int endRewardIndex;

    public bool isNew;

    public TaskSerializedData() {

        state = TaskState.kNone;

        // Both reward indices start at 1 for a new task.
        startRewardIndex = 1;
        endRewardIndex = 1;

        isNew = true;
    }

    public override void Save(BinaryWriter s) {

        SerializeInt(s, VERSION);

        SerializeInt(s, (int)state);

        SerializeInt(s, startRewardIndex);
        SerializeInt(s, endRewardIndex);

        SerializeBool(s, isNew);
    }

    public override void Load(BinaryReader s) {

        int version = DeserializeInt(s);

        // Versions 0 through VERSION are passed to CheckVersion as the accepted range.
        CheckVersion(version, 0, VERSION, "TaskSerializedData");

        state = (TaskState)DeserializeInt(s);

        startRewardIndex = DeserializeInt(s);
        endRewardIndex = DeserializeInt(s);

        // Version 0 records have no isNew field, so loading one leaves it at the constructor's
        // value of true.
        if (version > 0)
        {
            isNew = DeserializeBool(s);
        }
    }
}
