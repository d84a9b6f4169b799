/*
 * Runs a uScript graph for a pokable piece of city scenery. At start it collects the owner's
 * direct children and finds a child named BeatNickelSpawner and a scene object named City. It then
 * keeps each child's Animator in a music_on or music_off state that follows the City object's
 * Minigame music. A poke passes through a one-second timed gate, then fires a poked trigger on
 * each child, plays the owner's audio and may pay out currency, either regular (logged to the
 * profile as count times multiplier) or premium. Each Relay method fills local_ fields and calls
 * the next, while Update advances the loop, delay, gate and audio nodes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[NodePath("Graphs")]

[FriendlyName("Untitled", "")]
public class city_pokablescenery : uScriptLogic
{
   /// <summary>
   /// Host object given to SetParent. SyncUnityHooks copies it into owner_Connection_0, _3 and _28,
   /// so every event and component lookup in the graph goes through this object.
   /// </summary>
   private GameObject parentGameObject;
   private uScript_GUI thisScriptsOnGuiListener;
   /// <summary>
   /// While false, every rewiring block in the hook methods runs, and each relay's previous-value
   /// check passes unconditionally. Start and OnEnable set it true, and OnDisable sets it back to
   /// false so the next OnEnable subscribes again.
   /// </summary>
   private bool m_RegisteredForEvents = false;

   //externally exposed variables

   public int BB_payout_max = (int)3;
   public int BB_payout_min = (int)1;
   /// <summary>
   /// Threshold for the payout roll, which Relay_In_32 draws with min 0 and max 100. With the
   /// default of 5, a roll of 42 takes the regular currency path and a roll of 2 takes the premium
   /// path.
   /// </summary>
   public int beatbuck_frequency = (int)5;

   //local variables

   bool logic_uScriptAct_GetAllChildren_Out_2 = (bool)true;
   bool logic_uScriptAct_GetAllChildren_ChildrenFound_2 = (bool)true;
   bool logic_uScriptAct_GetAllChildren_ChildrenNotFound_2 = (bool)true;
   GameObject logic_uScriptAct_GetAllChildren_Target_2 = (GameObject)null;
   /// <summary>
   /// Filled in SyncUnityHooks. It is both the TouchableEvents source for pokes and the single
   /// target handed to the audio node in Relay_Play_12 and Relay_Stop_12.
   /// </summary>
   GameObject owner_Connection_0 = (GameObject)null;
   /// <summary>
   /// Child currently yielded by the poke loop (node 6). Relay_SetTrigger_4 fires the poked trigger
   /// on its Animator.
   /// </summary>
   GameObject local_5_UnityEngine_GameObject = (GameObject)null;
   GameObject local_5_UnityEngine_GameObject_previous = (GameObject)null;
   /// <summary>
   /// Source of the uScript_Global start events, and the object whose children Relay_In_2 and
   /// Relay_In_8 search.
   /// </summary>
   GameObject owner_Connection_3 = (GameObject)null;
   /// <summary>
   /// Direct children of the owner. The array is empty until Relay_In_2 fills it, and each of the
   /// three ForEach loops copies it before iterating.
   /// </summary>
   GameObject[] local_7_UnityEngine_GameObjectArray = new GameObject[]{};
   /// <summary>
   /// First BeatNickelSpawner child found by Relay_In_8. It is passed as the spawn source to both
   /// SpawnCurrency and SpawnPremiumCurrency.
   /// </summary>
   GameObject local_9_UnityEngine_GameObject = (GameObject)null;
   GameObject local_9_UnityEngine_GameObject_previous = (GameObject)null;
   bool logic_uScriptAct_GetChildrenByName_Out_8 = (bool)true;
   GameObject logic_uScriptAct_GetChildrenByName_Target_8 = (GameObject)null;
   /// <summary>
   /// Name matched among the owner's children. The search method is the enum's default value and
   /// recursion is off, so only direct children are examined.
   /// </summary>
   string logic_uScriptAct_GetChildrenByName_Name_8 = "BeatNickelSpawner";
   /// <summary>
   /// City object found by name. Its Minigame component answers IsMusicPlaying, raises
   /// OnMusicStateChanged and spawns currency. The _previous copy records which object currently
   /// holds this graph's music listener.
   /// </summary>
   GameObject local_11_UnityEngine_GameObject = (GameObject)null;
   GameObject local_11_UnityEngine_GameObject_previous = (GameObject)null;
   bool logic_uScriptAct_GetGameObjectByName_Out_10 = (bool)true;
   string logic_uScriptAct_GetGameObjectByName_Name_10 = "City";
   bool logic_uScriptAct_PlayAudioSource_Out_12 = (bool)true;
   GameObject[] logic_uScriptAct_PlayAudioSource_target_12 = new GameObject[]{};
   AudioClip logic_uScriptAct_PlayAudioSource_audioClip_12 = null;
   bool logic_uScriptCon_CompareBool_True_13 = (bool)true;
   bool logic_uScriptCon_CompareBool_False_13 = (bool)true;
   bool logic_uScriptCon_CompareBool_Bool_13 = (bool)false;
   /// <summary>
   /// Child currently yielded by the music_off loop (node 17), set by Relay_In_17 and
   /// Relay_Driven_17.
   /// </summary>
   GameObject local_18_UnityEngine_GameObject = (GameObject)null;
   GameObject local_18_UnityEngine_GameObject_previous = (GameObject)null;
   /// <summary>
   /// Child currently yielded by the music_on loop (node 16), set by Relay_In_16 and
   /// Relay_Driven_16.
   /// </summary>
   GameObject local_19_UnityEngine_GameObject = (GameObject)null;
   GameObject local_19_UnityEngine_GameObject_previous = (GameObject)null;
   /// <summary>
   /// Last music-playing answer copied out of Relay_IsMusicPlaying_20. Relay_In_13 branches on it.
   /// </summary>
   bool local_21_System_Boolean = (bool)false;
   bool logic_uScriptAct_Delay_Immediate_24 = (bool)true;
   bool logic_uScriptCon_TimedGate_TooSoon_25 = (bool)true;
   /// <summary>
   /// Premium amount drawn between BB_payout_min and BB_payout_max, used only by
   /// Relay_SpawnPremiumCurrency_29.
   /// </summary>
   int local_26_System_Int32 = (int)0;
   GameObject owner_Connection_28 = (GameObject)null;
   /// <summary>
   /// Payout roll from Relay_In_32, compared against beatbuck_frequency in Relay_In_27.
   /// </summary>
   int local_33_System_Int32 = (int)0;
   int logic_uScriptAct_SetRandomInt_Min_32 = (int)0;
   int logic_uScriptAct_SetRandomInt_TargetInt_32 = (int)0;
   bool logic_uScriptAct_SetRandomInt_Out_32 = (bool)true;
   /// <summary>
   /// Beatnickel count from CityReward. It gates the payout (it must be above 0), is the regular
   /// spawn count, and is the first factor of the profile amount.
   /// </summary>
   int local_34_System_Int32 = (int)0;
   int logic_uScriptAct_SetRandomInt_Min_35 = (int)0;
   int logic_uScriptAct_SetRandomInt_Max_35 = (int)0;
   int logic_uScriptAct_SetRandomInt_TargetInt_35 = (int)0;
   bool logic_uScriptAct_SetRandomInt_Out_35 = (bool)true;
   /// <summary>
   /// Currency multiplier from CityReward, used as the second factor in Relay_In_45.
   /// </summary>
   int local_42_System_Int32 = (int)0;
   /// <summary>
   /// Product computed by the multiply node, sent to ProfileIntDelta under city_poke_currency.
   /// </summary>
   int local_46_System_Int32 = (int)0;
   

   //declare script behaviour nodes

   uScriptAct_GetAllChildren logic_uScriptAct_GetAllChildren_uScriptAct_GetAllChildren_2 = new uScriptAct_GetAllChildren();
   /// <summary>
   /// Recursion off, so Relay_In_2 gathers only the owner's direct children and not grandchildren.
   /// </summary>
   bool logic_uScriptAct_GetAllChildren_recursive_2 = (bool)false;
   GameObject logic_uScriptAct_GetAllChildren_FirstChild_2 = (GameObject)null;
   GameObject[] logic_uScriptAct_GetAllChildren_Children_2 = new GameObject[]{};
   int logic_uScriptAct_GetAllChildren_ChildrenCount_2 = (int)0;

   uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6 = new uScriptAct_ForEachListGameObjectAuto( );
   GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_6 = new GameObject[] {};
   bool logic_uScriptAct_ForEachListGameObjectAuto_Immediate_6 = true;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Done_6 = true;
   GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_6 = default(GameObject);
   int logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_6 = default(int);
   bool logic_uScriptAct_ForEachListGameObjectAuto_Iteration_6 = true;
   /// <summary>
   /// Set to true when Relay_In_6 starts the loop. Update keeps calling Relay_Driven_6 while this
   /// stays true, and it clears when the node's Driven call returns false.
   /// </summary>
   bool logic_uScriptAct_ForEachListGameObjectAuto_Driven_6 = false;

   uScriptAct_GetChildrenByName logic_uScriptAct_GetChildrenByName_uScriptAct_GetChildrenByName_8 = new uScriptAct_GetChildrenByName();
   uScriptAct_GetChildrenByName.SearchType logic_uScriptAct_GetChildrenByName_SearchMethod_8 = default(uScriptAct_GetChildrenByName.SearchType);
   bool logic_uScriptAct_GetChildrenByName_ChildrenFound_8 = (bool)true;
   bool logic_uScriptAct_GetChildrenByName_ChildrenNotFound_8 = (bool)true;
   bool logic_uScriptAct_GetChildrenByName_recursive_8 = (bool)false;
   GameObject logic_uScriptAct_GetChildrenByName_FirstChild_8 = (GameObject)null;
   GameObject[] logic_uScriptAct_GetChildrenByName_Children_8 = new GameObject[]{};
   int logic_uScriptAct_GetChildrenByName_ChildrenCount_8 = (int)0;

   uScriptAct_GetGameObjectByName logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_10 = new uScriptAct_GetGameObjectByName();
   bool logic_uScriptAct_GetGameObjectByName_GameObjectFound_10 = (bool)true;
   bool logic_uScriptAct_GetGameObjectByName_GameObjectNotFound_10 = (bool)true;
   GameObject logic_uScriptAct_GetGameObjectByName_gameObject_10 = (GameObject)null;

   uScriptAct_PlayAudioSource logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12 = new uScriptAct_PlayAudioSource();

   uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_13 = new uScriptCon_CompareBool( );

   uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16 = new uScriptAct_ForEachListGameObjectAuto( );
   GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_16 = new GameObject[] {};
   bool logic_uScriptAct_ForEachListGameObjectAuto_Immediate_16 = true;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Done_16 = true;
   GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_16 = default(GameObject);
   int logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_16 = default(int);
   bool logic_uScriptAct_ForEachListGameObjectAuto_Iteration_16 = true;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Driven_16 = false;

   uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17 = new uScriptAct_ForEachListGameObjectAuto( );
   GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_17 = new GameObject[] {};
   bool logic_uScriptAct_ForEachListGameObjectAuto_Immediate_17 = true;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Done_17 = true;
   GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_17 = default(GameObject);
   int logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_17 = default(int);
   bool logic_uScriptAct_ForEachListGameObjectAuto_Iteration_17 = true;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Driven_17 = false;

   uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_24 = new uScriptAct_Delay();
   /// <summary>
   /// Seconds between a music state change and the re-check of IsMusicPlaying, applied through
   /// Relay_In_24.
   /// </summary>
   float logic_uScriptAct_Delay_Duration_24 = 0.5f;
   bool logic_uScriptAct_Delay_AfterDelay_24 = true;
   bool logic_uScriptAct_Delay_Stopped_24 = true;
   bool logic_uScriptAct_Delay_SingleFrame_24 = false;
   bool logic_uScriptAct_Delay_DrivenDelay_24 = false;

   uScriptCon_TimedGate logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25 = new uScriptCon_TimedGate( );
   /// <summary>
   /// The gate gets a one-second duration and starts open. Pokes reach the payout chain only
   /// through the gate's Out event.
   /// </summary>
   float logic_uScriptCon_TimedGate_Duration_25 = 1f;
   bool logic_uScriptCon_TimedGate_StartOpen_25 = (bool)true;

   uScriptCon_CompareInt logic_uScriptCon_CompareInt_uScriptCon_CompareInt_27 = new uScriptCon_CompareInt();
   int logic_uScriptCon_CompareInt_A_27 = default(int);
   int logic_uScriptCon_CompareInt_B_27 = default(int);
   bool logic_uScriptCon_CompareInt_GreaterThan_27 = (bool)true;
   bool logic_uScriptCon_CompareInt_GreaterThanOrEqualTo_27 = (bool)true;
   bool logic_uScriptCon_CompareInt_EqualTo_27 = (bool)true;
   bool logic_uScriptCon_CompareInt_NotEqualTo_27 = (bool)true;
   bool logic_uScriptCon_CompareInt_LessThanOrEqualTo_27 = (bool)true;
   bool logic_uScriptCon_CompareInt_LessThan_27 = (bool)true;

   uScriptAct_SetRandomInt logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_32 = new uScriptAct_SetRandomInt( );
   /// <summary>
   /// Upper bound of the payout roll. With Min_32 at 0, the roll is compared against
   /// beatbuck_frequency.
   /// </summary>
   int logic_uScriptAct_SetRandomInt_Max_32 = 100;


   uScriptAct_SetRandomInt logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_35 = new uScriptAct_SetRandomInt( );

   uScriptCon_CompareInt logic_uScriptCon_CompareInt_uScriptCon_CompareInt_39 = new uScriptCon_CompareInt();
   int logic_uScriptCon_CompareInt_A_39 = default(int);
   int logic_uScriptCon_CompareInt_B_39 = default(int);
   bool logic_uScriptCon_CompareInt_GreaterThan_39 = (bool)true;
   bool logic_uScriptCon_CompareInt_GreaterThanOrEqualTo_39 = (bool)true;
   bool logic_uScriptCon_CompareInt_EqualTo_39 = (bool)true;
   bool logic_uScriptCon_CompareInt_NotEqualTo_39 = (bool)true;
   bool logic_uScriptCon_CompareInt_LessThanOrEqualTo_39 = (bool)true;
   bool logic_uScriptCon_CompareInt_LessThan_39 = (bool)true;

   uScriptAct_MultiplyInt logic_uScriptAct_MultiplyInt_uScriptAct_MultiplyInt_45 = new uScriptAct_MultiplyInt();
   int[] logic_uScriptAct_MultiplyInt_A_45 = new int[]{};
   int[] logic_uScriptAct_MultiplyInt_B_45 = new int[]{};
   int logic_uScriptAct_MultiplyInt_IntResult_45 = default(int);
   float logic_uScriptAct_MultiplyInt_FloatResult_45 = default(float);
   bool logic_uScriptAct_MultiplyInt_Out_45 = true;
   /// <summary>
   /// Animator trigger fired on every child when a poke passes the gate.
   /// </summary>
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_4 = "poked";
   /// <summary>
   /// Keeps its previous value when the City object has no Minigame, so the first check then reads
   /// false.
   /// </summary>
   bool method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_20 = default(bool);
   /// <summary>
   /// The music_on trigger is set by Relay_SetTrigger_14, which runs after Relay_ResetTrigger_23
   /// has cleared music_off. The music_off path mirrors this with the other pair of names.
   /// </summary>
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_14 = "music_on";
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_15 = "music_off";
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_22 = "music_on";
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_23 = "music_off";
   int method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_29 = default(int);
   GameObject method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_29 = default(GameObject);
   int method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_36 = default(int);
   GameObject method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_36 = default(GameObject);
   /// <summary>
   /// Keeps its previous value when the owner lacks CityReward. Its initial 0 then fails the
   /// greater-than-zero test in Relay_In_39, so no payout is made.
   /// </summary>
   int method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_37 = default(int);
   int method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_43 = default(int);
   /// <summary>
   /// Profile key that Relay_ProfileIntDelta_44 adjusts by the multiplied currency amount.
   /// </summary>
   string method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_44 = "city_poke_currency";
   int method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_value_44 = default(int);

   //event handlers

   private void SyncUnityHooks()
   {
      // Start calls this method. Because OnEnable runs first in Unity and already sets the flag,
      // the blocks below run here only when a tracked value changed or an owner connection is
      // still null. Only the City block and the owner_Connection_0 and _3 blocks subscribe to
      // anything. The other blocks just refresh their _previous copies.
      SyncEventListeners();

      if (local_5_UnityEngine_GameObject_previous != local_5_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_5_UnityEngine_GameObject_previous = local_5_UnityEngine_GameObject;
      }

      if (local_9_UnityEngine_GameObject_previous != local_9_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_9_UnityEngine_GameObject_previous = local_9_UnityEngine_GameObject;
      }

      if (local_11_UnityEngine_GameObject_previous != local_11_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         // Unsubscribes from the old City object before subscribing to the new one, so exactly one
         // OnMusicStateChanged listener stays attached as local_11 changes.
         if (null != local_11_UnityEngine_GameObject_previous)
         {
            Minigame ListenForEventSource = local_11_UnityEngine_GameObject_previous.GetComponent<Minigame>();
            if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged -= new DefaultHandler( Instance_OnMusicStateChanged_40 );
         }

         {
            local_11_UnityEngine_GameObject_previous = local_11_UnityEngine_GameObject;
            if (null != local_11_UnityEngine_GameObject)
            {
               Minigame ListenForEventSource = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
               if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged += new DefaultHandler( Instance_OnMusicStateChanged_40 );
            }
         }
      }

      if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
      }

      if (local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
      }

      // The owner connections are null until this point, so the first Start is where the
      // TouchableEvents and start-event handlers get attached to the host.
      if (null == owner_Connection_0
       || m_RegisteredForEvents == false)
      {
         owner_Connection_0 = parentGameObject;
         if (null != owner_Connection_0)
         {
            TouchableEvents ListenForEventSourceOf_TouchableEvents = owner_Connection_0.GetComponent<TouchableEvents>();
            if (null != ListenForEventSourceOf_TouchableEvents)
            {
               ListenForEventSourceOf_TouchableEvents.Poked += new DefaultHandler( Instance_Poked_41 );
               ListenForEventSourceOf_TouchableEvents.OnTouchStartEvent += new DefaultHandler( Instance_OnTouchStartEvent_41 );
               ListenForEventSourceOf_TouchableEvents.OnTouchCancelEvent += new DefaultHandler( Instance_OnTouchCancelEvent_41 );
               ListenForEventSourceOf_TouchableEvents.OnTouchConfirmEvent += new DefaultHandler( Instance_OnTouchConfirmEvent_41 );
               ListenForEventSourceOf_TouchableEvents.OnPetStarted += new DefaultHandler( Instance_OnPetStarted_41 );
               ListenForEventSourceOf_TouchableEvents.OnPetEnded += new DefaultHandler( Instance_OnPetEnded_41 );
            }
         }
      }

      if (null == owner_Connection_3
       || m_RegisteredForEvents == false)
      {
         owner_Connection_3 = parentGameObject;
         if (null != owner_Connection_3)
         {
            // A uScript_Global is added when missing, so the start and late-start events always
            // have a source on the owner.
            uScript_Global ListenForEventSourceOf_uScriptStart = owner_Connection_3.GetComponent<uScript_Global>();
            if (null == ListenForEventSourceOf_uScriptStart) {
               ListenForEventSourceOf_uScriptStart = owner_Connection_3.AddComponent<uScript_Global>();
            }
            if (null != ListenForEventSourceOf_uScriptStart)
            {
               ListenForEventSourceOf_uScriptStart.uScriptStart += new uScript_Global.uScriptEventHandler( Instance_uScriptStart_1 );
               ListenForEventSourceOf_uScriptStart.uScriptLateStart += new uScript_Global.uScriptEventHandler( Instance_uScriptLateStart_1 );
            }
         }
      }

      // Only stores the host. CityReward is later looked up on this object by
      // Relay_GetNumberBeatnickels_37 and Relay_GetCurrentCurrencyMultiplier_43.
      if (null == owner_Connection_28
       || m_RegisteredForEvents == false)
      {
         owner_Connection_28 = parentGameObject;
      }

   }

   private void RegisterForUnityHooks()
   {
      // OnEnable calls this method. Unlike SyncUnityHooks, the owner blocks here need a connection
      // that is already set and a flag that is false, which happens on a re-enable after
      // OnDisable. On the very first enable the connections are still null and those blocks are
      // skipped.
      SyncEventListeners();

      if (local_5_UnityEngine_GameObject_previous != local_5_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_5_UnityEngine_GameObject_previous = local_5_UnityEngine_GameObject;
      }

      if (local_9_UnityEngine_GameObject_previous != local_9_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_9_UnityEngine_GameObject_previous = local_9_UnityEngine_GameObject;
      }

      if (local_11_UnityEngine_GameObject_previous != local_11_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         // On re-enable, previous equals current, so this unsubscribe followed by the subscribe
         // below leaves a single listener on the City Minigame.
         if (null != local_11_UnityEngine_GameObject_previous)
         {
            Minigame ListenForEventSource = local_11_UnityEngine_GameObject_previous.GetComponent<Minigame>();
            if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged -= new DefaultHandler( Instance_OnMusicStateChanged_40 );
         }

         {
            local_11_UnityEngine_GameObject_previous = local_11_UnityEngine_GameObject;
            if (null != local_11_UnityEngine_GameObject)
            {
               Minigame ListenForEventSource = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
               if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged += new DefaultHandler( Instance_OnMusicStateChanged_40 );
            }
         }
      }

      if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
      }

      if (local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject
       || m_RegisteredForEvents == false)
      {
         local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
      }

      if (m_RegisteredForEvents == false
       && null != owner_Connection_0)
         {
         TouchableEvents ListenForEventSourceOf_TouchableEvents = owner_Connection_0.GetComponent<TouchableEvents>();
         if (null != ListenForEventSourceOf_TouchableEvents)
         {
            ListenForEventSourceOf_TouchableEvents.Poked += new DefaultHandler( Instance_Poked_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchStartEvent += new DefaultHandler( Instance_OnTouchStartEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchCancelEvent += new DefaultHandler( Instance_OnTouchCancelEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchConfirmEvent += new DefaultHandler( Instance_OnTouchConfirmEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnPetStarted += new DefaultHandler( Instance_OnPetStarted_41 );
            ListenForEventSourceOf_TouchableEvents.OnPetEnded += new DefaultHandler( Instance_OnPetEnded_41 );
         }
      }

      if (m_RegisteredForEvents == false
       && null != owner_Connection_3){
         uScript_Global ListenForEventSourceOf_uScriptStart = owner_Connection_3.GetComponent<uScript_Global>();
         if (null == ListenForEventSourceOf_uScriptStart) {
            ListenForEventSourceOf_uScriptStart = owner_Connection_3.AddComponent<uScript_Global>();
         }
         if (null != ListenForEventSourceOf_uScriptStart)
         {
            ListenForEventSourceOf_uScriptStart.uScriptStart += new uScript_Global.uScriptEventHandler( Instance_uScriptStart_1 );
            ListenForEventSourceOf_uScriptStart.uScriptLateStart += new uScript_Global.uScriptEventHandler( Instance_uScriptLateStart_1 );
         }
      }}

   private void SyncEventListeners()
   {
   }

   private void UnregisterEventListeners()
   {

      // Removes each listener that the hook methods add. The owner connection fields are left set,
      // so RegisterForUnityHooks can attach the listeners again on the next OnEnable.
      if (null != local_11_UnityEngine_GameObject)
      {
         Minigame ListenForEventSource = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
         if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged -= new DefaultHandler( Instance_OnMusicStateChanged_40 );
      }

      if (null != owner_Connection_0)
      {
         TouchableEvents ListenForEventSourceOf_TouchableEvents = owner_Connection_0.GetComponent<TouchableEvents>();
         if (null != ListenForEventSourceOf_TouchableEvents)
         {
            ListenForEventSourceOf_TouchableEvents.Poked -= new DefaultHandler( Instance_Poked_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchStartEvent -= new DefaultHandler( Instance_OnTouchStartEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchCancelEvent -= new DefaultHandler( Instance_OnTouchCancelEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnTouchConfirmEvent -= new DefaultHandler( Instance_OnTouchConfirmEvent_41 );
            ListenForEventSourceOf_TouchableEvents.OnPetStarted -= new DefaultHandler( Instance_OnPetStarted_41 );
            ListenForEventSourceOf_TouchableEvents.OnPetEnded -= new DefaultHandler( Instance_OnPetEnded_41 );
         }
      }

      if (null != owner_Connection_3)
      {
         uScript_Global ListenForEventSourceOf_uScriptStart = owner_Connection_3.GetComponent<uScript_Global>();
         if (null != ListenForEventSourceOf_uScriptStart)
         {
            ListenForEventSourceOf_uScriptStart.uScriptStart -= new uScript_Global.uScriptEventHandler( Instance_uScriptStart_1 );
            ListenForEventSourceOf_uScriptStart.uScriptLateStart -= new uScript_Global.uScriptEventHandler( Instance_uScriptLateStart_1 );
         }
      }
   }

   public override void SetParent(GameObject g)
   {
      // Each node receives the same host, so the graph and all of its nodes work against one
      // GameObject.
      parentGameObject = g;
      logic_uScriptAct_GetAllChildren_uScriptAct_GetAllChildren_2.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6.SetParent(g);
      logic_uScriptAct_GetChildrenByName_uScriptAct_GetChildrenByName_8.SetParent(g);
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_10.SetParent(g);
      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.SetParent(g);
logic_uScriptCon_CompareBool_uScriptCon_CompareBool_13.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_24.SetParent(g);
      logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25.SetParent(g);
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_27.SetParent(g);
      logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_32.SetParent(g);
      logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_35.SetParent(g);
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_39.SetParent(g);
      logic_uScriptAct_MultiplyInt_uScriptAct_MultiplyInt_45.SetParent(g);

   }

   // use Awake so the node is configured before variables are set in Start

   public void Awake()
   {

      // The gate's Out event is the only route from a poke to Relay_Out_25 and the payout chain.
      // Removing this subscription would silence pokes entirely.
      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.Finished += new System.EventHandler (uScriptAct_PlayAudioSource_Finished_12);

      logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25.Out += new uScriptCon_TimedGate.uScriptEventHandler (uScriptCon_TimedGate_Out_25);

   }

   public void Start()
   {
      // Hooks are synced before the flag is set, so the null owner connections still get wired on
      // this first pass.
      SyncUnityHooks();
      (m_RegisteredForEvents) = true;

   }

   public void OnEnable()
   {
      RegisterForUnityHooks();

      (m_RegisteredForEvents) = true;

   }

   public void OnDisable()
   {
      // Clearing the flag makes the next OnEnable re-run every registration block.
      UnregisterEventListeners();

      (m_RegisteredForEvents) = false;

   }

   public void Update()
   {
      // The audio and gate nodes are updated every frame. The loops and the delay are advanced
      // only while their Driven flags stay true.
      SyncEventListeners();

      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.Update();

      logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25.Update();
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_6)
      {
         Relay_Driven_6();
      }
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_16)
      {
         Relay_Driven_16();
      }
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_17)
      {
         Relay_Driven_17();
      }
      if (true == logic_uScriptAct_Delay_DrivenDelay_24)
      {
         Relay_DrivenDelay_24();
      }
   }

   public void OnDestroy()
   {

      // Mirrors Awake, detaching the node events from this graph.
      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.Finished -= new System.EventHandler (uScriptAct_PlayAudioSource_Finished_12);

      logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25.Out -= new uScriptCon_TimedGate.uScriptEventHandler (uScriptCon_TimedGate_Out_25);

   }

   //event functions

   void Instance_uScriptStart_1(object o, System.EventArgs e)
   {
      // Each Instance_ handler drops the sender and event arguments and forwards to the matching
      // Relay_ method.
      Relay_uScriptStart_1();
   }

   void Instance_uScriptLateStart_1(object o, System.EventArgs e)
   {
      Relay_uScriptLateStart_1();
   }

   void Instance_OnMusicStateChanged_40(object o, System.EventArgs e)
   {
      Relay_OnMusicStateChanged_40();
   }

   void Instance_Poked_41(object o, System.EventArgs e)
   {
      Relay_Poked_41();
   }

   void Instance_OnTouchStartEvent_41(object o, System.EventArgs e)
   {
      Relay_OnTouchStartEvent_41();
   }

   void Instance_OnTouchCancelEvent_41(object o, System.EventArgs e)
   {
      Relay_OnTouchCancelEvent_41();
   }

   void Instance_OnTouchConfirmEvent_41(object o, System.EventArgs e)
   {
      Relay_OnTouchConfirmEvent_41();
   }

   void Instance_OnPetStarted_41(object o, System.EventArgs e)
   {
      Relay_OnPetStarted_41();
   }

   void Instance_OnPetEnded_41(object o, System.EventArgs e)
   {
      Relay_OnPetEnded_41();
   }

   void uScriptAct_PlayAudioSource_Finished_12(object o, System.EventArgs e)
   {
      Relay_Finished_12();
   }

   void uScriptCon_TimedGate_Out_25(object o, System.EventArgs e)
   {
      Relay_Out_25();
   }

   //relay functions

   void Relay_uScriptStart_1()
   {

      // Start chain: gather children, find BeatNickelSpawner, then find City. Each step runs only
      // if the previous node reports Out.
      Relay_In_2();
   }

   void Relay_uScriptLateStart_1()
   {

      // Initial music sync. It relies on local_11 already holding the City object found by the
      // start chain.
      Relay_IsMusicPlaying_20();
   }

   void Relay_In_2()
   {
      {
         logic_uScriptAct_GetAllChildren_Target_2 = owner_Connection_3;
      }
      logic_uScriptAct_GetAllChildren_uScriptAct_GetAllChildren_2.In(logic_uScriptAct_GetAllChildren_Target_2, logic_uScriptAct_GetAllChildren_recursive_2, out logic_uScriptAct_GetAllChildren_FirstChild_2, out logic_uScriptAct_GetAllChildren_Children_2, out logic_uScriptAct_GetAllChildren_ChildrenCount_2);
      {
         // The children are kept for all three loops, so the set of animated children is fixed at
         // start.
         local_7_UnityEngine_GameObjectArray = logic_uScriptAct_GetAllChildren_Children_2;
      }
      if (true == logic_uScriptAct_GetAllChildren_uScriptAct_GetAllChildren_2.Out)
      {
         Relay_In_8();
      }
   }

   void Relay_SetTrigger_4()
   {
      // Fired once per child in the poke loop. After the trigger, it re-runs the music check,
      // which calls In again on whichever music loop applies, once for every child visited.
      UnityEngine.Animator component = local_5_UnityEngine_GameObject.GetComponent<UnityEngine.Animator>();
      if (null != component)
      {
         component.SetTrigger(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_4);
      }
      Relay_IsMusicPlaying_20();
   }

   void Relay_In_6()
   {
      // Copies the children into a fresh array before handing it to the loop node.
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_6 = tempList.ToArray();

      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_6, out logic_uScriptAct_ForEachListGameObjectAuto_go_6, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_6);

      // Lets Update keep stepping the loop through Relay_Driven_6 on later frames.
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_6 = true;

      {
         local_5_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_6;
         if (local_5_UnityEngine_GameObject_previous != local_5_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_5_UnityEngine_GameObject_previous = local_5_UnityEngine_GameObject;
         }
      }
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6.Iteration)
      {
         Relay_SetTrigger_4();
      }
   }

   void Relay_Driven_6()
   {
      // The list is rebuilt on every driven frame, though the Driven call below only produces
      // outputs and does not take the list.
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_6 = tempList.ToArray();

      // When Driven returns false, the flag clears and Update stops calling this method.
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_6 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_6, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_6);

      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_6)
      {
         {
            local_5_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_6;
            if (local_5_UnityEngine_GameObject_previous != local_5_UnityEngine_GameObject || m_RegisteredForEvents == false) {
               local_5_UnityEngine_GameObject_previous = local_5_UnityEngine_GameObject;
            }
         }
         if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_6.Iteration)
         {
            Relay_SetTrigger_4();
         }
      }
   }

   void Relay_In_8()
   {
      {
         logic_uScriptAct_GetChildrenByName_Target_8 = owner_Connection_3;
      }
      logic_uScriptAct_GetChildrenByName_uScriptAct_GetChildrenByName_8.In(logic_uScriptAct_GetChildrenByName_Target_8, logic_uScriptAct_GetChildrenByName_Name_8, logic_uScriptAct_GetChildrenByName_SearchMethod_8, logic_uScriptAct_GetChildrenByName_recursive_8, out logic_uScriptAct_GetChildrenByName_FirstChild_8, out logic_uScriptAct_GetChildrenByName_Children_8, out logic_uScriptAct_GetChildrenByName_ChildrenCount_8);
      {
         // Keeps only the first match. The full match list and count outputs are not used further.
         local_9_UnityEngine_GameObject = logic_uScriptAct_GetChildrenByName_FirstChild_8;
         if (local_9_UnityEngine_GameObject_previous != local_9_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_9_UnityEngine_GameObject_previous = local_9_UnityEngine_GameObject;
         }
      }
      if (true == logic_uScriptAct_GetChildrenByName_uScriptAct_GetChildrenByName_8.Out)
      {
         Relay_In_10();
      }
   }

   void Relay_In_10()
   {
      // Looks the City object up by name across the scene rather than among the owner's children.
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_10.In(logic_uScriptAct_GetGameObjectByName_Name_10, out logic_uScriptAct_GetGameObjectByName_gameObject_10);
      {
         local_11_UnityEngine_GameObject = logic_uScriptAct_GetGameObjectByName_gameObject_10;
         // When the found object differs from the one already tracked, the music listener moves
         // from the old object to the new one.
         if (local_11_UnityEngine_GameObject_previous != local_11_UnityEngine_GameObject || m_RegisteredForEvents == false)
         {
            if (null != local_11_UnityEngine_GameObject_previous)
            {
               Minigame ListenForEventSource = local_11_UnityEngine_GameObject_previous.GetComponent<Minigame>();
               if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged -= new DefaultHandler( Instance_OnMusicStateChanged_40 );
            }

            {
               local_11_UnityEngine_GameObject_previous = local_11_UnityEngine_GameObject;
               if (null != local_11_UnityEngine_GameObject)
               {
                  Minigame ListenForEventSource = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
                  if (null != ListenForEventSource) ListenForEventSource.OnMusicStateChanged += new DefaultHandler( Instance_OnMusicStateChanged_40 );
               }
            }
         }
      }
   }

   void Relay_Finished_12()
   {
   }

   void Relay_Play_12()
   {
      {
         System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

         // The audio node always gets a one-element array holding the owner, with the clip field
         // left at null.
         tempList.Add(owner_Connection_0);

         logic_uScriptAct_PlayAudioSource_target_12 = tempList.ToArray();

      }
      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.Play(logic_uScriptAct_PlayAudioSource_target_12, logic_uScriptAct_PlayAudioSource_audioClip_12);
   }

   void Relay_Stop_12()
   {
      {
         System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

         tempList.Add(owner_Connection_0);

         logic_uScriptAct_PlayAudioSource_target_12 = tempList.ToArray();

      }
      logic_uScriptAct_PlayAudioSource_uScriptAct_PlayAudioSource_12.Stop(logic_uScriptAct_PlayAudioSource_target_12, logic_uScriptAct_PlayAudioSource_audioClip_12);
   }

   void Relay_In_13()
   {
      {
         // True starts the music_on loop (node 16), and false starts the music_off loop (node 17).
         logic_uScriptCon_CompareBool_Bool_13 = local_21_System_Boolean;
      }
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_13.In(logic_uScriptCon_CompareBool_Bool_13);
      bool test_0 = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_13.True;
      bool test_1 = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_13.False;
      if (true == test_0)
      {
         Relay_In_16();
      }
      if (true == test_1)
      {
         Relay_In_17();
      }
   }

   void Relay_SetTrigger_14()
   {
      // Set after Relay_ResetTrigger_23 has cleared any pending music_off.
      UnityEngine.Animator component = local_19_UnityEngine_GameObject.GetComponent<UnityEngine.Animator>();
      if (null != component)
      {
         component.SetTrigger(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_14);
      }
   }

   void Relay_SetTrigger_15()
   {
      UnityEngine.Animator component = local_18_UnityEngine_GameObject.GetComponent<UnityEngine.Animator>();
      if (null != component)
      {
         component.SetTrigger(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_15);
      }
   }

   void Relay_In_16()
   {
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      // Starts the music_on pass over the owner's children. Update continues it through
      // Relay_Driven_16.
      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_16 = tempList.ToArray();

      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_16, out logic_uScriptAct_ForEachListGameObjectAuto_go_16, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_16);

      logic_uScriptAct_ForEachListGameObjectAuto_Driven_16 = true;

      {
         local_19_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_16;
         if (local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
         }
      }
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16.Iteration)
      {
         Relay_ResetTrigger_23();
      }
   }

   void Relay_Driven_16()
   {
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_16 = tempList.ToArray();

      logic_uScriptAct_ForEachListGameObjectAuto_Driven_16 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_16, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_16);

      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_16)
      {
         {
            local_19_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_16;
            if (local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject || m_RegisteredForEvents == false) {
               local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
            }
         }
         if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_16.Iteration)
         {
            Relay_ResetTrigger_23();
         }
      }
   }

   void Relay_In_17()
   {
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      // Starts the music_off pass over the owner's children. Update continues it through
      // Relay_Driven_17.
      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_17 = tempList.ToArray();

      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_17, out logic_uScriptAct_ForEachListGameObjectAuto_go_17, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_17);

      logic_uScriptAct_ForEachListGameObjectAuto_Driven_17 = true;

      {
         local_18_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_17;
         if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
         }
      }
      if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17.Iteration)
      {
         Relay_ResetTrigger_22();
      }
   }

   void Relay_Driven_17()
   {
      System.Collections.Generic.List<GameObject> tempList = new System.Collections.Generic.List<GameObject>();

      tempList.AddRange(local_7_UnityEngine_GameObjectArray);

      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_17 = tempList.ToArray();

      logic_uScriptAct_ForEachListGameObjectAuto_Driven_17 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_17, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_17);

      if (true == logic_uScriptAct_ForEachListGameObjectAuto_Driven_17)
      {
         {
            local_18_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_17;
            if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject || m_RegisteredForEvents == false) {
               local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
            }
         }
         if (true == logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_17.Iteration)
         {
            Relay_ResetTrigger_22();
         }
      }
   }

   void Relay_IsMusicPlaying_20()
   {
      // When City has no Minigame, the stale Return_20 value is passed on unchanged to
      // Relay_In_13.
      Minigame component = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
      if (null != component)
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_20 = component.IsMusicPlaying();
      }
      local_21_System_Boolean = method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_20;
      Relay_In_13();
   }

   void Relay_ResetTrigger_22()
   {
      // Clears any pending music_on trigger before music_off is set. An Animator trigger stays set
      // until it is consumed, so without the reset the Animator could also act on the stale one.
      UnityEngine.Animator component = local_18_UnityEngine_GameObject.GetComponent<UnityEngine.Animator>();
      if (null != component)
      {
         component.ResetTrigger(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_22);
      }
      Relay_SetTrigger_15();
   }

   void Relay_ResetTrigger_23()
   {
      UnityEngine.Animator component = local_19_UnityEngine_GameObject.GetComponent<UnityEngine.Animator>();
      if (null != component)
      {
         component.ResetTrigger(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_23);
      }
      Relay_SetTrigger_14();
   }

   void Relay_In_24()
   {
      // Restarts the half-second delay after every music state change. Setting DrivenDelay makes
      // Update poll the delay through Relay_DrivenDelay_24.
      logic_uScriptAct_Delay_uScriptAct_Delay_24.In(logic_uScriptAct_Delay_Duration_24, logic_uScriptAct_Delay_SingleFrame_24);
      logic_uScriptAct_Delay_DrivenDelay_24 = true;
      if (true == logic_uScriptAct_Delay_uScriptAct_Delay_24.AfterDelay)
      {
         Relay_IsMusicPlaying_20();
      }
   }

   void Relay_Stop_24()
   {
      logic_uScriptAct_Delay_uScriptAct_Delay_24.Stop(logic_uScriptAct_Delay_Duration_24, logic_uScriptAct_Delay_SingleFrame_24);
      logic_uScriptAct_Delay_DrivenDelay_24 = true;
      if (true == logic_uScriptAct_Delay_uScriptAct_Delay_24.AfterDelay)
      {
         Relay_IsMusicPlaying_20();
      }
   }

   void Relay_DrivenDelay_24()
   {
      // The music re-check runs on the driven frame where the delay reports AfterDelay.
      logic_uScriptAct_Delay_DrivenDelay_24 = logic_uScriptAct_Delay_uScriptAct_Delay_24.DrivenDelay();
      if (true == logic_uScriptAct_Delay_DrivenDelay_24 && true == logic_uScriptAct_Delay_uScriptAct_Delay_24.AfterDelay)
      {
         Relay_IsMusicPlaying_20();
      }
   }

   void Relay_Out_25()
   {

      // Order per passed poke: the children's poked triggers and music re-check, then the owner's
      // audio, then the payout chain.
      Relay_In_6();
      Relay_Play_12();
      Relay_GetNumberBeatnickels_37();
   }

   void Relay_In_25()
   {
      // Every poke is fed to the gate. Only the gate's Out event, arriving through
      // uScriptCon_TimedGate_Out_25, continues the chain.
      logic_uScriptCon_TimedGate_uScriptCon_TimedGate_25.In(logic_uScriptCon_TimedGate_Duration_25, logic_uScriptCon_TimedGate_StartOpen_25);
   }

   void Relay_In_27()
   {
      {
         // Compares the roll with beatbuck_frequency. Greater-or-equal leads to regular currency,
         // and less-than leads to the premium amount draw. Exactly one branch runs for any roll.
         logic_uScriptCon_CompareInt_A_27 = local_33_System_Int32;
      }
      {
         logic_uScriptCon_CompareInt_B_27 = beatbuck_frequency;
      }
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_27.In(logic_uScriptCon_CompareInt_A_27, logic_uScriptCon_CompareInt_B_27);
      bool test_0 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_27.GreaterThanOrEqualTo;
      bool test_1 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_27.LessThan;
      if (true == test_0)
      {
         Relay_SpawnCurrency_36();
      }
      if (true == test_1)
      {
         Relay_In_35();
      }
   }

   void Relay_SpawnPremiumCurrency_29()
   {
      {
         // The premium count comes from the BB_payout_min to BB_payout_max draw, and the spawner
         // child is the source.
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_29 = local_26_System_Int32;
      }
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_29 = local_9_UnityEngine_GameObject;
         if (local_9_UnityEngine_GameObject_previous != local_9_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_9_UnityEngine_GameObject_previous = local_9_UnityEngine_GameObject;
         }
      }
      Minigame component = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
      if (null != component)
      {
         component.SpawnPremiumCurrency(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_29, method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_29);
      }
   }

   void Relay_In_32()
   {
      // Draws the payout roll with min 0 and max 100, then compares it in Relay_In_27.
      logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_32.In(logic_uScriptAct_SetRandomInt_Min_32, logic_uScriptAct_SetRandomInt_Max_32, out logic_uScriptAct_SetRandomInt_TargetInt_32);
      {
         local_33_System_Int32 = logic_uScriptAct_SetRandomInt_TargetInt_32;
      }
      if (true == logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_32.Out)
      {
         Relay_In_27();
      }
   }

   void Relay_In_35()
   {
      {
         // The public payout bounds are copied into the node's inputs on every call, so changing
         // them at runtime takes effect on the next premium payout.
         logic_uScriptAct_SetRandomInt_Min_35 = BB_payout_min;
      }
      {
         logic_uScriptAct_SetRandomInt_Max_35 = BB_payout_max;
      }
      logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_35.In(logic_uScriptAct_SetRandomInt_Min_35, logic_uScriptAct_SetRandomInt_Max_35, out logic_uScriptAct_SetRandomInt_TargetInt_35);
      {
         local_26_System_Int32 = logic_uScriptAct_SetRandomInt_TargetInt_35;
      }
      if (true == logic_uScriptAct_SetRandomInt_uScriptAct_SetRandomInt_35.Out)
      {
         Relay_SpawnPremiumCurrency_29();
      }
   }

   void Relay_SpawnCurrency_36()
   {
      {
         // The regular spawn count is the CityReward beatnickel count, not a random value.
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_36 = local_34_System_Int32;
      }
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_36 = local_9_UnityEngine_GameObject;
         if (local_9_UnityEngine_GameObject_previous != local_9_UnityEngine_GameObject || m_RegisteredForEvents == false) {
            local_9_UnityEngine_GameObject_previous = local_9_UnityEngine_GameObject;
         }
      }
      Minigame component = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
      if (null != component)
      {
         component.SpawnCurrency(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_count_36, method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_source_36);
      }
      // Only the regular path continues to the multiplier and the profile update. The premium path
      // ends after its spawn.
      Relay_GetCurrentCurrencyMultiplier_43();
   }

   void Relay_GetNumberBeatnickels_37()
   {
      // Reads the beatnickel count from CityReward on the host object.
      CityReward component = owner_Connection_28.GetComponent<CityReward>();
      if (null != component)
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_37 = component.GetNumberBeatnickels();
      }
      local_34_System_Int32 = method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_37;
      Relay_In_39();
   }

   void Relay_In_39()
   {
      {
         logic_uScriptCon_CompareInt_A_39 = local_34_System_Int32;
      }
      {
         // The comparison is fixed against 0. A count of 0 or below ends the chain with no roll
         // and no spawn.
         logic_uScriptCon_CompareInt_B_39 = 0;
      }
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_39.In(logic_uScriptCon_CompareInt_A_39, logic_uScriptCon_CompareInt_B_39);
      if (true == logic_uScriptCon_CompareInt_uScriptCon_CompareInt_39.GreaterThan)
      {
         Relay_In_32();
      }
   }

   void Relay_OnMusicStateChanged_40()
   {

      Relay_In_24();
   }

   void Relay_Poked_41()
   {

      Relay_In_25();
   }

   void Relay_OnTouchStartEvent_41()
   {
   }

   void Relay_OnTouchCancelEvent_41()
   {
   }

   void Relay_OnTouchConfirmEvent_41()
   {
   }

   void Relay_OnPetStarted_41()
   {
   }

   void Relay_OnPetEnded_41()
   {
   }

   void Relay_GetCurrentCurrencyMultiplier_43()
   {
      // Reads the multiplier from the same CityReward. A missing component leaves the previous
      // value, 0 at first.
      CityReward component = owner_Connection_28.GetComponent<CityReward>();
      if (null != component)
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_43 = component.GetCurrentCurrencyMultiplier();
      }
      local_42_System_Int32 = method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_43;
      Relay_In_45();
   }

   void Relay_ProfileIntDelta_44()
   {
      {
         // Sends the multiplied amount as a delta under city_poke_currency to the City Minigame.
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_value_44 = local_46_System_Int32;
      }
      Minigame component = local_11_UnityEngine_GameObject.GetComponent<Minigame>();
      if (null != component)
      {
         component.ProfileIntDelta(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_44, method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_value_44);
      }
   }

   void Relay_In_45()
   {
      // Each factor is wrapped in a one-element array for the multiply node. For example, a count
      // of 4 and a multiplier of 2 give an integer result of 8, which is then sent to the profile.
      System.Collections.Generic.List<int> tempList = new System.Collections.Generic.List<int>();

      tempList.Add(local_34_System_Int32);

      logic_uScriptAct_MultiplyInt_A_45 = tempList.ToArray();
      System.Collections.Generic.List<int> tempList1 = new System.Collections.Generic.List<int>();

      tempList1.Add(local_42_System_Int32);

      logic_uScriptAct_MultiplyInt_B_45 = tempList1.ToArray();
      logic_uScriptAct_MultiplyInt_uScriptAct_MultiplyInt_45.In(logic_uScriptAct_MultiplyInt_A_45, logic_uScriptAct_MultiplyInt_B_45, out logic_uScriptAct_MultiplyInt_IntResult_45, out logic_uScriptAct_MultiplyInt_FloatResult_45);
      {
         local_46_System_Int32 = logic_uScriptAct_MultiplyInt_IntResult_45;
      }
      if (true == logic_uScriptAct_MultiplyInt_uScriptAct_MultiplyInt_45.Out)
      {
         Relay_ProfileIntDelta_44();
      }
   }

}
