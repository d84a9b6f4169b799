/*
 * Keeps a count of targets left in a round, driven by named custom events that arrive on the
 * parent GameObject, and shows a matching text token. Each incoming event name is tested against a
 * fixed chain of names. "TargetHit" decrements the count, several round-ending names reset it to
 * 0, "newRoundReady" recounts the targets, and "RoundStart" redisplays the count. The recount
 * walks the shuffled list of a GameObject named "wheel" and adds one for each entry whose target
 * component is flagged as targeted. Every display step looks up targetsleft_tokens at the count
 * and hands the result to a TextTokenTextMesh on the parent, and Update must run each frame for
 * the delayed recount and the list walk to advance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Relay_ methods call each other in a chain and share all of their state through the fields
/// below, so the count, the current event name and the chosen token persist between events.
/// </summary>
[Serializable, NodePath("Graphs"), FriendlyName("Untitled","")]
public class WoS_roundcounter : uScriptLogic
{
   /// <summary>
   /// Set by SetParent. SyncUnityHooks copies it into both owner connections, so the parent is both
   /// the event source and the object whose text is updated.
   /// </summary>
   private GameObject parentGameObject = null;
   uScript_GUI thisScriptsOnGuiListener = null;
   /// <summary>
   /// Guards against double subscription. It stays false until the first Start or OnEnable
   /// finishes, and OnDisable clears it so the next OnEnable subscribes again.
   /// </summary>
   private bool m_RegisteredForEvents = false;
   
   //External parameters
   private GameObject local_14_UnityEngine_GameObject = default(GameObject);
   private UnityEngine.GameObject local_14_UnityEngine_GameObject_previous = null;
   /// <summary>
   /// The object found by the name "wheel" at uScriptStart; the recount reads its shuffled list.
   /// </summary>
   private GameObject local_19_UnityEngine_GameObject = default(GameObject);
   private UnityEngine.GameObject local_19_UnityEngine_GameObject_previous = null;
   /// <summary>
   /// Targets still to hit in the current round. Relay_In_10 resets it to 0, each targeted entry in
   /// a recount raises it by one, each TargetHit lowers it by one, and it is used as the index into
   /// targetsleft_tokens.
   /// </summary>
   public int targets_to_hit = (int)0;
   /// <summary>
   /// The token most recently picked from targetsleft_tokens; Relay_SetToken_26 passes it to the
   /// text component.
   /// </summary>
   private String local_27_System_String = "";
   /// <summary>
   /// Name of the custom event being handled; every string comparison in the chain reads it.
   /// </summary>
   private String local_3_System_String = "";
   /// <summary>
   /// Display tokens indexed by the remaining count: entry 0 is shown after a reset or a win, and
   /// entry n when n targets are left. The array needs at least the highest count plus one entries
   /// for every count to have a token.
   /// </summary>
   public String[] targetsleft_tokens = new String[] {};
   
   //Owner Nodes
   UnityEngine.GameObject owner_Connection_4 = null;
   /// <summary>
   /// Display target: the parent, which is searched for a TextTokenTextMesh whenever a token is
   /// set.
   /// </summary>
   UnityEngine.GameObject owner_Connection_20 = null;
   
   //Event Listeners
   private String event_UnityEngine_GameObject_EventName_2 = ""; //event local
   private UnityEngine.GameObject event_UnityEngine_GameObject_Sender_2; //event local
   
   //Properties
   bool property_is_targeted_Detox_ScriptEditor_Parameter_is_targeted_13 = false;
   /// <summary>
   /// Reads is_targeted from the current list entry's WoS_target_Component, and gives false when
   /// the entry has no such component.
   /// </summary>
   bool property_is_targeted_Detox_ScriptEditor_Parameter_is_targeted_13_Get_Refresh()
   {
      WoS_target_Component component = local_14_UnityEngine_GameObject.GetComponent<WoS_target_Component>();
      if (null != component)
         return component.is_targeted;
      return false;
   }
   /// <summary>
   /// Writes the cached field back to the current entry's component when that component exists,
   /// mirroring the getter above.
   /// </summary>
   void property_is_targeted_Detox_ScriptEditor_Parameter_is_targeted_13_Set_Refresh()
   {
      WoS_target_Component component = local_14_UnityEngine_GameObject.GetComponent<WoS_target_Component>();
      if (null != component)
         component.is_targeted=property_is_targeted_Detox_ScriptEditor_Parameter_is_targeted_13;
   }
   UnityEngine.GameObject[] property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28 = new UnityEngine.GameObject[] {};
   /// <summary>
   /// Returns a new array holding the "wheel" object's shuffled_list. When that object has no
   /// WoS_targetselection_Component it returns an empty array, so the recount loop is handed an
   /// empty list.
   /// </summary>
   UnityEngine.GameObject[] property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28_Get_Refresh()
   {
      WoS_targetselection_Component component = local_19_UnityEngine_GameObject.GetComponent<WoS_targetselection_Component>();
      if (null != component)
         return new List<UnityEngine.GameObject>(component.shuffled_list).ToArray();
      return new UnityEngine.GameObject[] {};
   }
   /// <summary>
   /// Copies the cached array into the component's shuffled_list when the component exists.
   /// </summary>
   void property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28_Set_Refresh()
   {
      WoS_targetselection_Component component = local_19_UnityEngine_GameObject.GetComponent<WoS_targetselection_Component>();
      if (null != component)
         component.shuffled_list=new List<UnityEngine.GameObject>(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28).ToArray();
   }
   
   //Node properties
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_0 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_0 = (System.String) string.Empty;
   /// <summary>
   /// First name in the chain; a match decrements the count.
   /// </summary>
   System.String logic_uScriptCon_CompareString_B_0 = "TargetHit";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_0 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_0 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_1 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_1 = (System.String) string.Empty;
   /// <summary>
   /// A match resets the count to 0 and shows token 0.
   /// </summary>
   System.String logic_uScriptCon_CompareString_B_1 = "RoundLose";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_1 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_1 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptAct_SendCustomEvent logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_5 = new uScriptAct_SendCustomEvent( );
   /// <summary>
   /// Broadcast when the count drops below 1, with sendGroup All and a null sender.
   /// </summary>
   System.String logic_uScriptAct_SendCustomEvent_EventName_5 = "RoundWin";
   uScriptCustomEvent.SendGroup logic_uScriptAct_SendCustomEvent_sendGroup_5 = uScriptCustomEvent.SendGroup.All;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_SendCustomEvent_Out_5 = (System.Boolean) true;
   #pragma warning restore 219, 162
   UnityEngine.GameObject logic_uScriptAct_SendCustomEvent_EventSender_5 = null;
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_6 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_6 = (System.String) string.Empty;
   /// <summary>
   /// A match schedules the recount after a short delay.
   /// </summary>
   System.String logic_uScriptCon_CompareString_B_6 = "newRoundReady";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_6 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_6 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_7 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_7 = (System.String) string.Empty;
   /// <summary>
   /// A match only redisplays the current count.
   /// </summary>
   System.String logic_uScriptCon_CompareString_B_7 = "RoundStart";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_7 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_7 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptAct_AddInt logic_uScriptAct_AddInt_uScriptAct_AddInt_8 = new uScriptAct_AddInt( );
   System.Int32[] logic_uScriptAct_AddInt_A_8 = new System.Int32[] {};
   /// <summary>
   /// Constant addend, so each targeted entry adds exactly 1.
   /// </summary>
   System.Int32[] logic_uScriptAct_AddInt_B_8 = new System.Int32[] {System.Convert.ToInt32((Int32)1)};
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_AddInt_Out_8 = (System.Boolean) true;
   #pragma warning restore 219, 162
   System.Int32 logic_uScriptAct_AddInt_IntResult_8;
   System.Single logic_uScriptAct_AddInt_FloatResult_8;
   uScriptAct_SubtractInt logic_uScriptAct_SubtractInt_uScriptAct_SubtractInt_9 = new uScriptAct_SubtractInt( );
   System.Int32 logic_uScriptAct_SubtractInt_A_9 = (System.Int32) 0;
   /// <summary>
   /// Constant subtrahend, so each TargetHit removes exactly 1.
   /// </summary>
   System.Int32 logic_uScriptAct_SubtractInt_B_9 = (System.Int32)1;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_SubtractInt_Out_9 = (System.Boolean) true;
   #pragma warning restore 219, 162
   System.Int32 logic_uScriptAct_SubtractInt_IntResult_9;
   System.Single logic_uScriptAct_SubtractInt_FloatResult_9;
   uScriptAct_SetInt logic_uScriptAct_SetInt_uScriptAct_SetInt_10 = new uScriptAct_SetInt( );
   /// <summary>
   /// The value every reset writes into targets_to_hit.
   /// </summary>
   System.Int32 logic_uScriptAct_SetInt_Value_10 = (System.Int32) 0;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_SetInt_Out_10 = (System.Boolean) true;
   #pragma warning restore 219, 162
   System.Int32 logic_uScriptAct_SetInt_Target_10;
   uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11 = new uScriptAct_ForEachListGameObjectAuto( );
   UnityEngine.GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = new UnityEngine.GameObject[] {};
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Immediate_11 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Done_11 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Iteration_11 = (System.Boolean) true;
   #pragma warning restore 219, 162
   UnityEngine.GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_11;
   System.Int32 logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11;
   bool logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = false;
   uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_12 = new uScriptCon_CompareBool();
   System.Boolean logic_uScriptCon_CompareBool_Bool_12 = (System.Boolean) false;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareBool_True_12 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareBool_False_12 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptCon_CompareInt logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16 = new uScriptCon_CompareInt();
   System.Int32 logic_uScriptCon_CompareInt_A_16 = (System.Int32) 0;
   /// <summary>
   /// Threshold: counts of 1 or more keep the round going, and anything lower ends it with
   /// RoundWin.
   /// </summary>
   System.Int32 logic_uScriptCon_CompareInt_B_16 = (System.Int32)1;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_GreaterThan_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_GreaterThanOrEqualTo_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_EqualTo_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_NotEqualTo_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_LessThanOrEqualTo_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareInt_LessThan_16 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptAct_GetGameObjectByName logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_18 = new uScriptAct_GetGameObjectByName( );
   /// <summary>
   /// Looked up on uScriptStart; the object found becomes the source of the shuffled list.
   /// </summary>
   System.String logic_uScriptAct_GetGameObjectByName_Name_18 = "wheel";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_GetGameObjectByName_Out_18 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_GetGameObjectByName_GameObjectFound_18 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_GetGameObjectByName_GameObjectNotFound_18 = (System.Boolean) true;
   #pragma warning restore 219, 162
   UnityEngine.GameObject logic_uScriptAct_GetGameObjectByName_gameObject_18;
   uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_21 = new uScriptAct_Delay( );
   /// <summary>
   /// Duration and SingleFrame are passed to the delay node by both In and Stop.
   /// </summary>
   System.Single logic_uScriptAct_Delay_Duration_21 = (System.Single) 0.01f;
   System.Boolean logic_uScriptAct_Delay_SingleFrame_21 = (System.Boolean) true;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_Delay_Immediate_21 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_Delay_AfterDelay_21 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_Delay_Stopped_21 = (System.Boolean) true;
   #pragma warning restore 219, 162
   bool logic_uScriptAct_Delay_DrivenDelay_21 = false;
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_22 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_22 = (System.String) string.Empty;
   /// <summary>
   /// "playerQuit", like "RoundLose" and "generateNewRound", resets the count.
   /// </summary>
   System.String logic_uScriptCon_CompareString_B_22 = "playerQuit";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_22 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_22 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_23 = new uScriptCon_CompareString();
   System.String logic_uScriptCon_CompareString_A_23 = (System.String) string.Empty;
   System.String logic_uScriptCon_CompareString_B_23 = "generateNewRound";
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Same_23 = (System.Boolean) true;
   #pragma warning restore 219, 162
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptCon_CompareString_Different_23 = (System.Boolean) true;
   #pragma warning restore 219, 162
   uScriptAct_AccessListString logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24 = new uScriptAct_AccessListString( );
   System.String[] logic_uScriptAct_AccessListString_StringList_24 = new System.String[] {};
   /// <summary>
   /// Overwritten with targets_to_hit before every list access.
   /// </summary>
   System.Int32 logic_uScriptAct_AccessListString_Index_24 = (System.Int32) 0;
   #pragma warning disable 219, 162
   System.Boolean logic_uScriptAct_AccessListString_Out_24 = (System.Boolean) true;
   #pragma warning restore 219, 162
   System.String logic_uScriptAct_AccessListString_Value_24;
   /// <summary>
   /// The last token handed to the text component.
   /// </summary>
   System.String method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_token_26 = "";
   
   //Functions
   public override void SetParent(GameObject g)
   {
      // Each node gets the same parent, and the stored copy is what SyncUnityHooks later uses for
      // both owner connections.
      parentGameObject = g;
      logic_uScriptCon_CompareString_uScriptCon_CompareString_0.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_1.SetParent(g);
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_5.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_6.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_7.SetParent(g);
      logic_uScriptAct_AddInt_uScriptAct_AddInt_8.SetParent(g);
      logic_uScriptAct_SubtractInt_uScriptAct_SubtractInt_9.SetParent(g);
      logic_uScriptAct_SetInt_uScriptAct_SetInt_10.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.SetParent(g);
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_12.SetParent(g);
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.SetParent(g);
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_18.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_21.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_22.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_23.SetParent(g);
      logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.SetParent(g);}
   
   /// <summary>
   /// Called from Start. It binds both owner connections to the parent when they are unset or
   /// events are not yet registered. It then subscribes to custom events and to the start and
   /// late-start events, adding uScript_CustomEvent and uScript_Global to the parent when they are
   /// missing. With a null parent nothing is subscribed.
   /// </summary>
   private void SyncUnityHooks()
   {
      SyncEventListeners();
      // The previous-value copies only record the last object seen; no hooks here depend on them.
      if ( local_14_UnityEngine_GameObject_previous != local_14_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_14_UnityEngine_GameObject_previous = local_14_UnityEngine_GameObject;
      }
      if ( local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
      }
      
      // When m_RegisteredForEvents is true and the connection is already set, this block is
      // skipped, so Start does not add a second subscription on top of one made by OnEnable.
      if ( null == owner_Connection_4 || !m_RegisteredForEvents )
      {
         owner_Connection_4 = parentGameObject;
         if ( null != owner_Connection_4 )
         {
            uScript_CustomEvent component = owner_Connection_4.GetComponent<uScript_CustomEvent>();
            if ( null == component )
            {
               component = owner_Connection_4.AddComponent<uScript_CustomEvent>();
            }
            if ( null != component ) component.OnCustomEvent += Instance_OnCustomEvent_2;
            uScript_Global component1 = owner_Connection_4.GetComponent<uScript_Global>();
            if ( null == component1 )
            {
               component1 = owner_Connection_4.AddComponent<uScript_Global>();
            }
            if ( null != component1 ) component1.uScriptStart += Instance_uScriptStart_17;
            if ( null != component1 ) component1.uScriptLateStart += Instance_uScriptLateStart_17;
         }
      }
      if ( null == owner_Connection_20 || !m_RegisteredForEvents )
      {
         owner_Connection_20 = parentGameObject;
      }
   }
   
   /// <summary>
   /// Called from OnEnable. It subscribes only when events are not yet registered and the event
   /// source is already known. So the first OnEnable before any Start does nothing here, while a
   /// later re-enable after OnDisable restores the handlers that OnDisable removed.
   /// </summary>
   private void RegisterForUnityHooks()
   {
      SyncEventListeners();
      if ( local_14_UnityEngine_GameObject_previous != local_14_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_14_UnityEngine_GameObject_previous = local_14_UnityEngine_GameObject;
      }
      if ( local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
      }
      
      if ( !m_RegisteredForEvents && null != owner_Connection_4)
      {
         uScript_CustomEvent component = owner_Connection_4.GetComponent<uScript_CustomEvent>();
         if ( null == component )
         {
            component = owner_Connection_4.AddComponent<uScript_CustomEvent>();
         }
         if ( null != component ) component.OnCustomEvent += Instance_OnCustomEvent_2;
         uScript_Global component1 = owner_Connection_4.GetComponent<uScript_Global>();
         if ( null == component1 )
         {
            component1 = owner_Connection_4.AddComponent<uScript_Global>();
         }
         if ( null != component1 ) component1.uScriptStart += Instance_uScriptStart_17;
         if ( null != component1 ) component1.uScriptLateStart += Instance_uScriptLateStart_17;
      }
   }
   
   /// <summary>
   /// Empty, so the calls to it from the hook methods and from Update have no effect.
   /// </summary>
   private void SyncEventListeners()
   {
   }
   
   /// <summary>
   /// Removes the three handlers added on subscription; the components themselves stay on the
   /// parent.
   /// </summary>
   private void UnregisterEventListeners()
   {
      if ( null != owner_Connection_4)
      {
         uScript_CustomEvent component = owner_Connection_4.GetComponent<uScript_CustomEvent>();
         if ( null != component ) component.OnCustomEvent -= Instance_OnCustomEvent_2;
         uScript_Global component1 = owner_Connection_4.GetComponent<uScript_Global>();
         if ( null != component1 ) component1.uScriptStart -= Instance_uScriptStart_17;
         if ( null != component1 ) component1.uScriptLateStart -= Instance_uScriptLateStart_17;
      }
   }
   
   public void Awake()
   {
   }
   
   public void Start()
   {
      SyncUnityHooks();
      // From here the flag stays true until OnDisable.
      m_RegisteredForEvents = true;
   }
   
   public void OnEnable()
   {
      // The flag below is set even when nothing was subscribed because the event source was still
      // null. Start still subscribes afterwards, because its check also accepts a null connection.
      RegisterForUnityHooks();
      m_RegisteredForEvents = true;
   }
   
   public void OnDisable()
   {
      // Clearing the flag after unsubscribing lets the next OnEnable subscribe again.
      UnregisterEventListeners();
      m_RegisteredForEvents = false;
   }
   
   /// <summary>
   /// Polls the two nodes that run over several frames: the list walk while its Driven flag holds,
   /// and the delay while its DrivenDelay flag holds.
   /// </summary>
   public void Update()
   {
      SyncEventListeners();
      if (logic_uScriptAct_ForEachListGameObjectAuto_Driven_11)
      {
         Relay_Driven_11();
      }
      if (logic_uScriptAct_Delay_DrivenDelay_21)
      {
         Relay_DrivenDelay_21();
      }
   }
   
   public void OnDestroy()
   {
   }
   /// <summary>
   /// The sender is stored, but the chain reads only the event name.
   /// </summary>
   void Instance_OnCustomEvent_2(object o, uScript_CustomEvent.CustomEventBoolArgs e)
   {
      event_UnityEngine_GameObject_Sender_2 = e.Sender;
      event_UnityEngine_GameObject_EventName_2 = e.EventName;
      Relay_OnCustomEvent_2();
   }
   void Instance_uScriptStart_17(object o, System.EventArgs e)
   {
      Relay_uScriptStart_17();
   }
   void Instance_uScriptLateStart_17(object o, System.EventArgs e)
   {
      Relay_uScriptLateStart_17();
   }
   
   /// <summary>
   /// Head of the name chain. The tests run in the order TargetHit, RoundLose, generateNewRound,
   /// playerQuit, newRoundReady, RoundStart, each mismatch passing on to the next test. A name that
   /// matches none of them does nothing.
   /// </summary>
   void Relay_In_0()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_0 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_0.In(logic_uScriptCon_CompareString_A_0, logic_uScriptCon_CompareString_B_0);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_0.Same;
         bool test2 = logic_uScriptCon_CompareString_uScriptCon_CompareString_0.Different;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_0.Same )
      {
         Relay_In_9();
      }
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_0.Different )
      {
         Relay_In_1();
      }
   }
   
   /// <summary>
   /// "RoundLose" resets the count; other names go on to the "generateNewRound" test.
   /// </summary>
   void Relay_In_1()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_1 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_1.In(logic_uScriptCon_CompareString_A_1, logic_uScriptCon_CompareString_B_1);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_1.Same;
         bool test2 = logic_uScriptCon_CompareString_uScriptCon_CompareString_1.Different;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_1.Same )
      {
         Relay_In_10();
      }
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_1.Different )
      {
         Relay_In_23();
      }
   }
   
   /// <summary>
   /// Entry point for every custom event: copies the name into the shared string, then starts the
   /// chain.
   /// </summary>
   void Relay_OnCustomEvent_2()
   {
      local_3_System_String = event_UnityEngine_GameObject_EventName_2;
      Relay_In_0();
   }
   
   /// <summary>
   /// Broadcasts RoundWin and, once the node reports Out, resets the count to 0 and shows token 0.
   /// Example: at count 1 a TargetHit gives 0, and 0 is less than 1, so RoundWin is sent and the
   /// display shows entry 0.
   /// </summary>
   void Relay_SendCustomEvent_5()
   {
      {
      }
      {
      }
      {
      }
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_5.SendCustomEvent(logic_uScriptAct_SendCustomEvent_EventName_5, (uScriptCustomEvent.SendGroup)logic_uScriptAct_SendCustomEvent_sendGroup_5, logic_uScriptAct_SendCustomEvent_EventSender_5);
      {
         bool test = logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_5.Out;
      }
      
      if ( (bool) logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_5.Out )
      {
         Relay_In_10();
      }
   }
   
   /// <summary>
   /// "newRoundReady" starts the delayed recount; other names go on to the "RoundStart" test.
   /// </summary>
   void Relay_In_6()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_6 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_6.In(logic_uScriptCon_CompareString_A_6, logic_uScriptCon_CompareString_B_6);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_6.Same;
         bool test2 = logic_uScriptCon_CompareString_uScriptCon_CompareString_6.Different;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_6.Same )
      {
         Relay_In_21();
      }
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_6.Different )
      {
         Relay_In_7();
      }
   }
   
   /// <summary>
   /// Last link of the chain: only a "RoundStart" match acts, redisplaying the count left by the
   /// last recount, and there is no branch for a mismatch.
   /// </summary>
   void Relay_In_7()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_7 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_7.In(logic_uScriptCon_CompareString_A_7, logic_uScriptCon_CompareString_B_7);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_7.Same;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_7.Same )
      {
         Relay_AtIndex_24();
      }
   }
   
   /// <summary>
   /// Adds 1 to the count through AddInt, which takes arrays, so the count is wrapped in a
   /// one-element array. Example: count 2 becomes 3. No token is shown here; the new count appears
   /// at the next display step, such as RoundStart or a TargetHit.
   /// </summary>
   void Relay_In_8()
   {
      List<System.Int32> aListBuilder8 = new List<System.Int32>();
      aListBuilder8.Add(targets_to_hit);
      logic_uScriptAct_AddInt_A_8 = aListBuilder8.ToArray();
      logic_uScriptAct_AddInt_uScriptAct_AddInt_8.In(logic_uScriptAct_AddInt_A_8, logic_uScriptAct_AddInt_B_8, out logic_uScriptAct_AddInt_IntResult_8, out logic_uScriptAct_AddInt_FloatResult_8);
      // Only the integer result is kept; the float result is not read.
      targets_to_hit = (int)logic_uScriptAct_AddInt_IntResult_8;
   }
   
   /// <summary>
   /// Lowers the count by 1, then checks whether the round is won. Example: count 3 becomes 2 and
   /// shows entry 2. A TargetHit at count 0 gives -1, which is below 1, so it also sends RoundWin
   /// and resets the count to 0.
   /// </summary>
   void Relay_In_9()
   {
      {
         logic_uScriptAct_SubtractInt_A_9 = targets_to_hit;
      }
      logic_uScriptAct_SubtractInt_uScriptAct_SubtractInt_9.In(logic_uScriptAct_SubtractInt_A_9, logic_uScriptAct_SubtractInt_B_9, out logic_uScriptAct_SubtractInt_IntResult_9, out logic_uScriptAct_SubtractInt_FloatResult_9);
      // Written back before Out is checked, so the comparison in Relay_In_16 sees the new value.
      targets_to_hit = (int)logic_uScriptAct_SubtractInt_IntResult_9;
      {
         bool test = logic_uScriptAct_SubtractInt_uScriptAct_SubtractInt_9.Out;
      }
      
      if ( (bool) logic_uScriptAct_SubtractInt_uScriptAct_SubtractInt_9.Out )
      {
         Relay_In_16();
      }
   }
   
   /// <summary>
   /// Reset step shared by start-up, RoundLose, generateNewRound, playerQuit and RoundWin: writes 0
   /// into the count and shows the token for 0.
   /// </summary>
   void Relay_In_10()
   {
      {
      }
      {
      }
      logic_uScriptAct_SetInt_uScriptAct_SetInt_10.In(logic_uScriptAct_SetInt_Value_10, out logic_uScriptAct_SetInt_Target_10);
      // Stored before Out is checked, so the display step below indexes with 0.
      targets_to_hit = (int)logic_uScriptAct_SetInt_Target_10;
      {
         bool test = logic_uScriptAct_SetInt_uScriptAct_SetInt_10.Out;
      }
      
      if ( (bool) logic_uScriptAct_SetInt_uScriptAct_SetInt_10.Out )
      {
         Relay_AtIndex_24();
      }
   }
   
   /// <summary>
   /// Starts the recount walk over a fresh copy of the "wheel" object's shuffled list, and the
   /// node's first output entry becomes the current entry. The count is not cleared here, so the
   /// recount adds to whatever targets_to_hit already holds, which is 0 only if a reset came first.
   /// </summary>
   void Relay_In_11()
   {
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      {
         List<UnityEngine.GameObject> aListBuilder11 = new List<UnityEngine.GameObject>();
         aListBuilder11.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28_Get_Refresh());
         logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = aListBuilder11.ToArray();
      }
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11, out logic_uScriptAct_ForEachListGameObjectAuto_go_11, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11);
      // Set unconditionally so the next Update polls the walk; Relay_Driven_11 then replaces it
      // with the node's own result.
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = true;
      local_14_UnityEngine_GameObject = (UnityEngine.GameObject) logic_uScriptAct_ForEachListGameObjectAuto_go_11;
      if ( local_14_UnityEngine_GameObject_previous != local_14_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_14_UnityEngine_GameObject_previous = local_14_UnityEngine_GameObject;
      }
      {
         bool test = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Iteration;
      }
      
      if ( (bool) logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Iteration )
      {
         Relay_In_12();
      }
   }
   
   /// <summary>
   /// Per-frame continuation of the walk. It asks the node for the next entry and stores the node's
   /// return value as the flag, so polling stops on the first frame the node returns false. Each
   /// entry handed over while Iteration is set is tested for is_targeted.
   /// </summary>
   void Relay_Driven_11 ()
   {
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }
      {
         List<UnityEngine.GameObject> aListBuilder11 = new List<UnityEngine.GameObject>();
         aListBuilder11.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_28_Get_Refresh());
         logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = aListBuilder11.ToArray();
      }
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_11, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11);
      if ( logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 )
      {
         // Each new entry becomes the object whose is_targeted the following check reads, so the
         // getter sees the entry being tested.
         local_14_UnityEngine_GameObject = (UnityEngine.GameObject) logic_uScriptAct_ForEachListGameObjectAuto_go_11;
         if ( local_14_UnityEngine_GameObject_previous != local_14_UnityEngine_GameObject || !m_RegisteredForEvents )
         {
            local_14_UnityEngine_GameObject_previous = local_14_UnityEngine_GameObject;
         }
         if ( (bool) logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Iteration )
         {
            Relay_In_12();
         }
      }
   }
   
   /// <summary>
   /// Counts an entry only when its target component exists and has is_targeted set; otherwise that
   /// entry adds nothing.
   /// </summary>
   void Relay_In_12()
   {
      {
      }
      {
         logic_uScriptCon_CompareBool_Bool_12 = property_is_targeted_Detox_ScriptEditor_Parameter_is_targeted_13_Get_Refresh();
      }
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_12.In(logic_uScriptCon_CompareBool_Bool_12);
      {
         bool test = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_12.True;
      }
      
      if ( (bool) logic_uScriptCon_CompareBool_uScriptCon_CompareBool_12.True )
      {
         Relay_In_8();
      }
   }
   
   /// <summary>
   /// Compares the new count with 1. 1 or more refreshes the token for the new count. Less than 1
   /// sends RoundWin, which then resets the count and shows the token for 0. Greater-or-equal and
   /// less-than cover every value, so exactly one branch runs. For example, a count of 5 after
   /// a hit shows entry 5.
   /// </summary>
   void Relay_In_16()
   {
      {
         logic_uScriptCon_CompareInt_A_16 = targets_to_hit;
      }
      logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.In(logic_uScriptCon_CompareInt_A_16, logic_uScriptCon_CompareInt_B_16);
      {
         bool test = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.GreaterThan;
         bool test2 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.GreaterThanOrEqualTo;
         bool test3 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.EqualTo;
         bool test4 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.NotEqualTo;
         bool test5 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.LessThanOrEqualTo;
         bool test6 = logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.LessThan;
      }
      
      if ( (bool) logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.GreaterThanOrEqualTo )
      {
         Relay_AtIndex_24();
      }
      if ( (bool) logic_uScriptCon_CompareInt_uScriptCon_CompareInt_16.LessThan )
      {
         Relay_SendCustomEvent_5();
      }
   }
   
   /// <summary>
   /// Graph start: looks up "wheel" first, since the recount needs it, then resets the count to 0
   /// and shows token 0.
   /// </summary>
   void Relay_uScriptStart_17()
   {
      Relay_In_18();
      Relay_In_10();
   }
   
   /// <summary>
   /// Subscribed in the hook methods but has no body.
   /// </summary>
   void Relay_uScriptLateStart_17()
   {
   }
   
   /// <summary>
   /// Looks up the object named "wheel" and keeps the result in local_19 for the recount's list
   /// getter.
   /// </summary>
   void Relay_In_18()
   {
      {
      }
      {
      }
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_18.In(logic_uScriptAct_GetGameObjectByName_Name_18, out logic_uScriptAct_GetGameObjectByName_gameObject_18);
      local_19_UnityEngine_GameObject = (UnityEngine.GameObject) logic_uScriptAct_GetGameObjectByName_gameObject_18;
      if ( local_19_UnityEngine_GameObject_previous != local_19_UnityEngine_GameObject || !m_RegisteredForEvents )
      {
         local_19_UnityEngine_GameObject_previous = local_19_UnityEngine_GameObject;
      }
   }
   
   /// <summary>
   /// Starts the delay before the recount. If the node reports AfterDelay at once, the recount
   /// starts here; otherwise Update polls Relay_DrivenDelay_21 until it does.
   /// </summary>
   void Relay_In_21()
   {
      {
      }
      {
      }
      {
      }
      {
      }
      {
      }
      logic_uScriptAct_Delay_uScriptAct_Delay_21.In(logic_uScriptAct_Delay_Duration_21, logic_uScriptAct_Delay_SingleFrame_21);
      // Set unconditionally so the next Update polls the delay.
      logic_uScriptAct_Delay_DrivenDelay_21 = true;
      {
         bool test = logic_uScriptAct_Delay_uScriptAct_Delay_21.AfterDelay;
      }
      
      if ( (bool) logic_uScriptAct_Delay_uScriptAct_Delay_21.AfterDelay )
      {
         Relay_In_11();
      }
   }
   
   /// <summary>
   /// Stops the delay node with the same inputs and keeps it polled, and still starts the recount
   /// if the node reports AfterDelay.
   /// </summary>
   void Relay_Stop_21()
   {
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }
      logic_uScriptAct_Delay_uScriptAct_Delay_21.Stop(logic_uScriptAct_Delay_Duration_21, logic_uScriptAct_Delay_SingleFrame_21);
      logic_uScriptAct_Delay_DrivenDelay_21 = true;
      {
         bool test = logic_uScriptAct_Delay_uScriptAct_Delay_21.AfterDelay;
      }
      
      if ( (bool) logic_uScriptAct_Delay_uScriptAct_Delay_21.AfterDelay )
      {
         Relay_In_11();
      }
   }
   
   /// <summary>
   /// Called from Update. Polling continues while DrivenDelay returns true, and the recount starts
   /// on a call where the node also reports AfterDelay.
   /// </summary>
   void Relay_DrivenDelay_21 ()
   {
      {
      }  
      {
      }  
      {
      }  
      {
      }  
      {
      }
      logic_uScriptAct_Delay_DrivenDelay_21 = logic_uScriptAct_Delay_uScriptAct_Delay_21.DrivenDelay();
      if ( logic_uScriptAct_Delay_DrivenDelay_21 && logic_uScriptAct_Delay_uScriptAct_Delay_21.AfterDelay )
      {
         Relay_In_11();
      }
   }
   
   /// <summary>
   /// "playerQuit" resets the count; other names go on to the "newRoundReady" test.
   /// </summary>
   void Relay_In_22()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_22 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_22.In(logic_uScriptCon_CompareString_A_22, logic_uScriptCon_CompareString_B_22);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_22.Same;
         bool test2 = logic_uScriptCon_CompareString_uScriptCon_CompareString_22.Different;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_22.Same )
      {
         Relay_In_10();
      }
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_22.Different )
      {
         Relay_In_6();
      }
   }
   
   /// <summary>
   /// "generateNewRound" resets the count; other names go on to the "playerQuit" test.
   /// </summary>
   void Relay_In_23()
   {
      {
      }
      {
         logic_uScriptCon_CompareString_A_23 = local_3_System_String;
      }
      logic_uScriptCon_CompareString_uScriptCon_CompareString_23.In(logic_uScriptCon_CompareString_A_23, logic_uScriptCon_CompareString_B_23);
      {
         bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_23.Same;
         bool test2 = logic_uScriptCon_CompareString_uScriptCon_CompareString_23.Different;
      }
      
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_23.Same )
      {
         Relay_In_10();
      }
      if ( (bool) logic_uScriptCon_CompareString_uScriptCon_CompareString_23.Different )
      {
         Relay_In_22();
      }
   }
   
   /// <summary>
   /// Same as Relay_AtIndex_24 except that the node's First access is used. The count is still
   /// passed as the index, and any value reported with Out is shown through Relay_SetToken_26.
   /// </summary>
   void Relay_First_24()
   {
      {
      }
      {
         List<System.String> aListBuilder24 = new List<System.String>();
         aListBuilder24.AddRange(targetsleft_tokens);
         logic_uScriptAct_AccessListString_StringList_24 = aListBuilder24.ToArray();
      }
      {
         logic_uScriptAct_AccessListString_Index_24 = targets_to_hit;
      }
      logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.First(logic_uScriptAct_AccessListString_StringList_24, logic_uScriptAct_AccessListString_Index_24, out logic_uScriptAct_AccessListString_Value_24);
      local_27_System_String = logic_uScriptAct_AccessListString_Value_24;
      {
         bool test = logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out;
      }
      
      if ( (bool) logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out )
      {
         Relay_SetToken_26();
      }
   }
   
   /// <summary>
   /// As Relay_First_24, but using the node's Last access.
   /// </summary>
   void Relay_Last_24()
   {
      {
      }
      {
         List<System.String> aListBuilder24 = new List<System.String>();
         aListBuilder24.AddRange(targetsleft_tokens);
         logic_uScriptAct_AccessListString_StringList_24 = aListBuilder24.ToArray();
      }
      {
         logic_uScriptAct_AccessListString_Index_24 = targets_to_hit;
      }
      logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Last(logic_uScriptAct_AccessListString_StringList_24, logic_uScriptAct_AccessListString_Index_24, out logic_uScriptAct_AccessListString_Value_24);
      local_27_System_String = logic_uScriptAct_AccessListString_Value_24;
      {
         bool test = logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out;
      }
      
      if ( (bool) logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out )
      {
         Relay_SetToken_26();
      }
   }
   
   /// <summary>
   /// As Relay_First_24, but using the node's Random access.
   /// </summary>
   void Relay_Random_24()
   {
      {
      }
      {
         List<System.String> aListBuilder24 = new List<System.String>();
         aListBuilder24.AddRange(targetsleft_tokens);
         logic_uScriptAct_AccessListString_StringList_24 = aListBuilder24.ToArray();
      }
      {
         logic_uScriptAct_AccessListString_Index_24 = targets_to_hit;
      }
      logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Random(logic_uScriptAct_AccessListString_StringList_24, logic_uScriptAct_AccessListString_Index_24, out logic_uScriptAct_AccessListString_Value_24);
      local_27_System_String = logic_uScriptAct_AccessListString_Value_24;
      {
         bool test = logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out;
      }
      
      if ( (bool) logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out )
      {
         Relay_SetToken_26();
      }
   }
   
   /// <summary>
   /// Display step reached from every path that shows the count. It copies targetsleft_tokens,
   /// picks the entry at index targets_to_hit, and passes it on when the node reports Out. Example:
   /// with six tokens and a count of 4, entry 4 is selected.
   /// </summary>
   void Relay_AtIndex_24()
   {
      {
      }
      {
         List<System.String> aListBuilder24 = new List<System.String>();
         aListBuilder24.AddRange(targetsleft_tokens);
         logic_uScriptAct_AccessListString_StringList_24 = aListBuilder24.ToArray();
      }
      {
         logic_uScriptAct_AccessListString_Index_24 = targets_to_hit;
      }
      logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.AtIndex(logic_uScriptAct_AccessListString_StringList_24, logic_uScriptAct_AccessListString_Index_24, out logic_uScriptAct_AccessListString_Value_24);
      local_27_System_String = logic_uScriptAct_AccessListString_Value_24;
      {
         bool test = logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out;
      }
      
      if ( (bool) logic_uScriptAct_AccessListString_uScriptAct_AccessListString_24.Out )
      {
         Relay_SetToken_26();
      }
   }
   
   /// <summary>
   /// Sets the token on the parent's TextTokenTextMesh; when the parent has no such component, the
   /// value is only kept in the field.
   /// </summary>
   void Relay_SetToken_26()
   {
      method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_token_26 = local_27_System_String;
      {
         TextTokenTextMesh component = owner_Connection_20.GetComponent<TextTokenTextMesh>();
         if ( null != component )
            component.SetToken(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_token_26);
      }
   }
}
