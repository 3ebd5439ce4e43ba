// Stand-in for the data types of the iCloud key-value-store plugin, which iCloudAgent
// (src/Assets/ThirdParty/iCloudPlugin/iCloudKeyValueStore.cs) fills from the native side's change reports.
public enum iCloudValueType { iCloudDataNotSet = 0, iCloudDataInt, iCloudDataFloat, iCloudDataString }

// NSUbiquitousKeyValueStoreChangeReason.
public enum iCloudChangeReason { ServerChange = 0, InitialSyncChange, QuotaViolationChange, AccountChange }

public class iCloudKeyValueChange
{
    public string Key;
    public iCloudValueType NewValueType;
    public object NewValue;
}

public class iCloudExternalChange
{
    public iCloudChangeReason Reason;
    public iCloudKeyValueChange[] ChangedKeyValues;
}
