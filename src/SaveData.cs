/*
 * Holds the game's save data in memory: a private record that contains a public section, plus
 * separate per-device data. It writes that data to encrypted local files and uploads or downloads
 * it through cloud URLs. Callers flag changes with DataDirtied, and Update turns those flags into
 * Save calls. Each Save also restarts a one-minute SaveLoop coroutine. Local files are written
 * only after SetSave sets hasLoaded, so LoadLocalSave or LoadFromCloud must run first. Every
 * serialization uses a new BinaryFormatter and a transform from the one Rijndael instance built in
 * Awake.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Security.Cryptography;
using System.IO;

public class SaveData : MonoBehaviour {
  public delegate void PresaveHandler(System.Object sender, PresaveEventArgs args);
  /// <summary>
  /// Save and SaveToCloud raise this with null args, and only SaveLocal passes a PresaveEventArgs,
  /// so handlers must allow for null.
  /// </summary>
  public event PresaveHandler OnDataPresave;

  public event DefaultHandler OnDataLoaded;

  private DeviceSaveData deviceData;

  /// <summary>
  /// Awake sets this to the latest awakened component, and OnDestroy clears it only if it still
  /// points to this one.
  /// </summary>
  public static SaveData Instance {get; private set;}
  public bool hasLoaded {get; private set;}
  private PrivateSaveData privateData = new PrivateSaveData();

  [ScriptButtonAttribute("Save Data", "SaveButton")]
  public int saveDataButton;
  [ScriptButtonAttribute("Delete Data", "DeleteButton")]
  public int deleteDataButton;
  [ScriptButtonAttribute("Save Data to Cloud", "SaveToCloud")]
  public int saveCloudDataButton;
  [ScriptButtonAttribute("Load Data from Cloud", "LoadFromCloud")]
  public int loadCloudDataButton;

  /// <summary>
  /// SuspendSaves blocks both Save and SaveLocal, while BlockSaves blocks only Save.
  /// </summary>
  private bool savesSuspended = false;
  //blocks extra saves being perform in the background
  private bool backgroundSavesSuspended = false;

  private bool dirtyData = false;
  public float forceDirtySaveTime = 30;
  public float dirtySaveTime = 2;

  private bool waitOnSave = false;
  private bool forceSave = false;

  /// <summary>
  /// Both timers count up only while dirtyData is set, and DataDirtied resets them.
  /// </summary>
  private float timeSinceLastDirty = 0;
  private float timeSinceFirstDirty = 0;

  private bool isCloudSaving = false;

  private Rijndael aes;

  void Awake() {
    hasLoaded = false;
    Instance = this;

    byte[] key = new byte []{ 
	    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
	    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };
    byte[] IV = new byte[] {
	    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
	    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };
      
    // Every encryptor and decryptor below comes from this one object, so they share this Key and
    // IV, and any Load call here can read what the matching Save call wrote.
    aes = Rijndael.Create();
    aes.Key = key;
    aes.IV = IV;
  }

  /// <summary>
  /// The defaults give the getters usable data before any load, but hasLoaded stays false, so these
  /// defaults are not written to disk.
  /// </summary>
  void Start() {
    GetDeviceData();
    privateData.CreateDefaultData();
  }

  void OnDestroy() {
    if (SaveData.Instance == this) {
      SaveData.Instance = null;
    }
  }

  /// <summary>
  /// Update this instance.
  /// </summary>
  void Update() {
    if (dirtyData) {
      timeSinceLastDirty += Time.deltaTime;
      timeSinceFirstDirty += Time.deltaTime;

      // With the default values, one DataDirtied call saves just over 2 seconds later. A call
      // every second keeps timeSinceLastDirty under 2, so the save waits for the 30-second cap.
      // dirtyData is cleared even when Save returned early because saves were suspended.
      if (forceSave
          || timeSinceLastDirty > dirtySaveTime
          || timeSinceFirstDirty > forceDirtySaveTime) {
        
        Save();
        dirtyData = false;
        forceSave = false;
        BeatniksDebugMgr.Log("saved dirty data");
      }
    }
  }

  /// <summary>
  /// Save all data into a binary file.
  /// The binary file is encrypted using AES.
  /// </summary>
  public void Save(){
    if (savesSuspended
        || backgroundSavesSuspended)
      return;

    // Stopping the named coroutine before starting it again leaves one pending SaveLoop, so each
    // save pushes the next periodic save 60 seconds out.
    StopCoroutine("SaveLoop");
    if (OnDataPresave != null)
      OnDataPresave(this, null);
    // This step does nothing until hasLoaded is set, but the cloud upload below still starts.
    SaveLocalFiles();
    StartCoroutine(CloudSaveCoroutine());
    StartCoroutine("SaveLoop");
  }

  /// <summary>
  /// Ignores backgroundSavesSuspended, so losing focus, pausing and quitting still write local
  /// files while BlockSaves is in effect. It never uploads to the cloud.
  /// </summary>
  void SaveLocal(bool pausing = false, bool quitting = false) {
    if (savesSuspended) {
      return;
    }

    if (!hasLoaded)
      return;

    if (OnDataPresave != null)
      OnDataPresave(this, new PresaveEventArgs(pausing, quitting));
    SaveLocalFiles();
  }

  void SaveLocalFiles() {
    if (!hasLoaded)
      return;

    privateData.SaveToLocalFile(GetFormatter(), GetEncryptor());
    deviceData.SaveToLocalFile(GetFormatter(), GetEncryptor());
  }

  /// <summary>
  /// Save stops this coroutine and starts a new one, so this repeats every minute as long as Save
  /// gets past its suspension checks.
  /// </summary>
  IEnumerator SaveLoop() {
    yield return new WaitForSeconds(60);
    Save();
  }

  /// <summary>
  /// Only the private file is removed; deviceData and hasLoaded stay as they are, so the next save
  /// writes the defaults.
  /// </summary>
  public void Delete() {
    PrivateSaveData.DeleteLocalFile();
    privateData.CreateDefaultData();
  }

  void OnApplicationFocus(bool focused) {
    if (!focused) {
      SaveLocal(false, false);
    }
  }

  void OnApplicationPause(bool paused) {
    if (paused) {
      SaveLocal(true, false);
    }
  }

  public void OnApplicationQuit() {
    SaveLocal(false, true);
  }

  //Component params
  public void SaveButton(string propPath) {
    Save();
  }

  public void DeleteButton(string propPath) {
    Delete();
  }
  //end component params

  /// <summary>
  /// Suspends all saves.
  /// Designed for scripts that take long to execute.
  /// </summary>
  public void SuspendSaves() {
    savesSuspended = true;
  }

  /// <summary>
  /// Suspends only the save loop that occurs every minute.
  /// </summary>
  public void BlockSaves() {
    backgroundSavesSuspended = true;
  }

  /// <summary>
  /// Unblocks saves.
  /// </summary>
  public void UnblockSaves() {
    backgroundSavesSuspended = false;
  }

  /// <summary>
  /// Gets the public data section of the save file.
  /// </summary>
  /// <returns>The public data.</returns>
  public PublicSaveData GetPublicData() {
    return privateData.GetPublicSave();
  }

  /// <summary>
  /// Gets the private data section of the save file.
  /// </summary>
  /// <returns>The private data.</returns>
  public PrivateSaveData GetPrivateData() {
    return privateData;
  }

  /// <summary>
  /// Gets the device data, which lives independently of the save data.
  /// </summary>
  /// <returns>The device data.</returns>
  public DeviceSaveData GetDeviceData() {
    // Created and loaded from its file on the first call, which Start makes. Later calls return
    // the same object.
    if (deviceData == null) {
      deviceData = new DeviceSaveData();
      deviceData.LoadFromLocalFile(GetFormatter(), GetDecryptor(), GetDecryptor());
    }

    return deviceData;
  }

  /// <summary>
  /// Unlike Save, this ignores the suspension flags and hasLoaded.
  /// </summary>
  public void SaveToCloud(string propPath = "") {
    if (OnDataPresave != null)
      OnDataPresave(this, null);
    StartCoroutine(CloudSaveCoroutine());
  }

  public void LoadFromCloud(string propPath = "") {
    StartCoroutine(LoadFromCloudCoroutine());
  }

  IEnumerator LoadFromCloudCoroutine() {
    DataContainer<PrivateSaveData> privateData =
      new DataContainer<PrivateSaveData>();

    // If the URL is missing or the request fails, the container gets a new PrivateSaveData with
    // nothing loaded, and SetSave activates that object.
    yield return StartCoroutine(GetCloudSaveCoroutine(null, privateData));

    SetSave(privateData.data);
  }

  /// <summary>
  /// Uploads the public and the private save data
  /// to their cloud save URLs.
  /// </summary>
  IEnumerator CloudSaveCoroutine() {
      
    if (!DingoMgr.Instance.IsAuthenticated()
        || DingoMgr.Instance.GetLocalSaveDataOnly()
        || GameServicesMgr.Instance.IsResetting()) {
      yield break;
    }

    // A call made while an upload is running returns at once and is not queued.
    if (isCloudSaving)
      yield break;
    
    isCloudSaving = true;

    DataContainer<string> publicURL = new DataContainer<string>();
    DataContainer<string> privateURL = new DataContainer<string>();

    yield return StartCoroutine(
      DingoMgr.Instance.GetCloudSaveURLsCoroutine(
        publicURL,
        privateURL));

    DingoJSONBuilder form;

    form = new DingoJSONBuilder();
    form.AddField("version", 0, true);
    {
      // The public section is uploaded first, then the private record. Neither response is
      // checked.
      string saveString = GetPublicData().SaveToBase64(
      GetFormatter(), GetEncryptor());
      form.AddField("saveData", saveString, false);
    }

    {
      HTTP.Request req = new HTTP.Request("PUT", publicURL.data, form.GetBytes());
      yield return req.Send();
    }

    form = new DingoJSONBuilder();
    form.AddField("version", 0, true);

    {
      string saveString = privateData.SaveToBase64(
        GetFormatter(), GetEncryptor());
      form.AddField("saveData", saveString, false);
    }

    {
      HTTP.Request req = new HTTP.Request("PUT", privateURL.data, form.GetBytes());
      yield return req.Send();
    }

    isCloudSaving = false;
  }

  public void LoadLocalSave() {
    
    // privateData is passed by ref, so GetLocalSave replaces the field itself before SetSave
    // activates it.
    GetLocalSave(ref privateData);

    SetSave(privateData);
  }

  /// <summary>
  /// Sets and activates a given PrivateSaveData.
  /// </summary>
  /// <param name="privateData">Private data.</param>
  public void SetSave(PrivateSaveData privateData) {
    
    this.privateData = privateData;
    hasLoaded = true;

    if (OnDataLoaded != null) {
      OnDataLoaded(this, null);
    }

    StartCoroutine("SaveLoop");
  }

  /// <summary>
  /// The caller's variable is replaced before loading. If loading throws, Delete removes the file
  /// and resets that same object to defaults.
  /// </summary>
  public void GetLocalSave(ref PrivateSaveData privateData) {
    try {
      privateData = new PrivateSaveData();
      privateData.LoadFromLocalFile(GetFormatter(), GetDecryptor(), GetDecryptor());

      //port old save files
      if (privateData.loadedVersion == 0) {
        privateData.GetPublicSave().LoadFromLocalFile(GetFormatter(), GetDecryptor(), GetDecryptor());
      }
    }
    catch (System.Exception e) {
      BeatniksDebugMgr.LogError("Error loading save data...", 0);
      Debug.LogException(e);
      Delete();
    }
  }

  public delegate void SaveDataHandler(PrivateSaveData privateData);
  
  public void GetCloudSave(SaveDataHandler callback) {
    StartCoroutine(GetCloudSaveCoroutine(callback, null));
  }

  /// <summary>
  /// The result goes to whichever of callback and privateDataContainer is non-null. Every exit path
  /// fills both.
  /// </summary>
  IEnumerator GetCloudSaveCoroutine(SaveDataHandler callback, DataContainer<PrivateSaveData> privateDataContainer) {

    PrivateSaveData privateData = new PrivateSaveData();

    DataContainer<string> url = new DataContainer<string>();
    
    yield return StartCoroutine(DingoMgr.Instance.GetCloudLoadURLCoroutine(url));

    if (url.data == null) {
      if (privateDataContainer != null)
        privateDataContainer.data = privateData;
      if (callback != null)
        callback(privateData);
      yield break;
    }

    HTTP.Request req = new HTTP.Request("GET", url.data);
    yield return req.Send();

    if (req.response == null || req.exception != null) {
      Debug.LogException(req.exception);
      if (privateDataContainer != null)
        privateDataContainer.data = privateData;
      if (callback != null)
        callback(privateData);
      yield break;
    }

    // If the body does not parse or has no saveData field, the empty record is returned.
    JSONNode json = JSON.Parse(req.response.Text);

    if (json != null) {
      string saveData = json["saveData"];
      if (saveData != null) {
        
        privateData.LoadFromBase64(
          saveData,
          GetFormatter(),
          GetDecryptor());
      }
    }

    if (privateDataContainer != null)
      privateDataContainer.data = privateData;

    if (callback != null)
      callback(privateData);
  }

  /// <summary>
  /// If the URL is empty, data is left untouched. A download error or a failed decode resets data
  /// to defaults. A body that is not JSON is decoded whole as base64.
  /// </summary>
  public IEnumerator GetPublicDataFromURL(string url, PublicSaveData data) {

    if (string.IsNullOrEmpty(url))
      yield break;
    
    WWW www = new WWW(url);
    yield return www;
    
    if (string.IsNullOrEmpty(www.error)) {
      try {
        JSONNode json = JSON.Parse(www.text);

        //DEPRICATED
        if (json == null) {
          data.LoadFromBase64(
            www.text,
            GetFormatter(),
            GetDecryptor());
        }
        else {
          data.LoadFromBase64(
            json["saveData"],
            GetFormatter(),
            GetDecryptor());
        }
        
      }
      catch (System.Exception e) {
        Debug.LogException(e);
        data.CreateDefaultData();
      }
    }
    else {
      data.CreateDefaultData();
    }
  }

  public void Test() {
    // Round-trips the current private data through base64 and loads it back into the same object.
    string base64 = privateData.SaveToBase64(GetFormatter(), GetEncryptor());
    privateData.LoadFromBase64(base64, GetFormatter(), GetDecryptor());
  }

  //Dirty logic

  public void DataDirtied(bool force = false) {
    if(!dirtyData) {
      dirtyData = true;
      timeSinceFirstDirty = 0;
      BeatniksDebugMgr.Log("data dirty");
    }
    
    timeSinceLastDirty = 0;
    forceSave = force;
  }

  System.Runtime.Serialization.IFormatter GetFormatter() {
    return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
  }

  ICryptoTransform GetEncryptor() {
    return aes.CreateEncryptor();
  }

  ICryptoTransform GetDecryptor() {
    return aes.CreateDecryptor();
  }

  /// <summary>
  /// Decodes a base64 public section into a new object without touching the loaded save.
  /// </summary>
  public PublicSaveData PublicSaveFromBase64(string str) {
    PublicSaveData data = new PublicSaveData();
    data.LoadFromBase64(str, GetFormatter(), GetDecryptor());
    return data;
  }

  //Events

  public class PresaveEventArgs : System.EventArgs {
    public bool isPausing;
    public bool isQuitting;

    public PresaveEventArgs(bool isPausing, bool isQuitting) {
      this.isPausing = isPausing;
      this.isQuitting = isQuitting;
    }
  }
}
