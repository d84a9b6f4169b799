/*
 * Runs the round loop of a minigame as an event graph: it starts a session on a named minigame
 * object, shows and hides targets between rounds, and requests new rounds through custom events.
 * Unity lifecycle methods subscribe handlers on the owner object and on the minigame's Minigame
 * component. Each handler enters a chain of Relay_ methods that feed node objects such as delays,
 * comparisons and list loops. Update keeps any multi-frame node running. The chains share their
 * state through the private fields at the end of the class: the current target object, the
 * minigame object, the last event name and two phase flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniExtensions;



/// <summary>
/// Each node in the graph is one field object, named with a numeric suffix, plus companion fields
/// for its inputs and outputs. A Relay_X_N method feeds inputs into node N, reads its output flags,
/// and calls the next relays in sequence. Matching suffixes tie a relay to its fields, so a node
/// that is renamed or removed must change in all of those places together.
/// </summary>
[System.Serializable]
[NodePath("Graphs")]
[FriendlyNameAttribute("Untitled", "")]
public class WoS_roundmanager : uScriptLogic
{
   #region Events
   /// <summary>
   /// Stores the parent GameObject and hands it to every node object. RegisterOwnerListeners later
   /// needs parentGameObject, because SyncUnityHooks copies it into owner_Connection_4. Unless
   /// SetParent runs before Start, the owner stays null and no custom, start or input events are
   /// ever received.
   /// </summary>
   public override void SetParent(UnityEngine.GameObject g)
   {
      parentGameObject = g;
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_0.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_2.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_5.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.SetParent(g);
      logic_uScriptAct_SetBool_uScriptAct_SetBool_9.SetParent(g);
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_12.SetParent(g);
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_13.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_14.SetParent(g);
      logic_uScriptCon_CompareString_uScriptCon_CompareString_15.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_16.SetParent(g);
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_17.SetParent(g);
      logic_uScriptAct_Delay_uScriptAct_Delay_22.SetParent(g);
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_23.SetParent(g);
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_24.SetParent(g);
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_25.SetParent(g);
      logic_uScriptAct_SetBool_uScriptAct_SetBool_26.SetParent(g);
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_28.SetParent(g);
      logic_uScriptAct_SetBool_uScriptAct_SetBool_35.SetParent(g);
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_37.SetParent(g);
      logic_uScriptAct_OnInputEventFilter_uScriptAct_OnInputEventFilter_38.SetParent(g);
   }
   
   public void Awake()
   {
   }
   
   /// <summary>
   /// Start runs after OnEnable. On the first enable owner_Connection_4 is still null, so OnEnable
   /// cannot register the owner listeners. SyncUnityHooks does it here through its owner-is-null
   /// branch, which then sets m_RegisteredForEvents.
   /// </summary>
   public void Start()
   {
      SyncUnityHooks();
      m_RegisteredForEvents = true;
   }
   
   /// <summary>
   /// On a later re-enable, m_RegisteredForEvents has been cleared by OnDisable and the owner is
   /// already known, so RegisterForUnityHooks subscribes again. Start does not run a second time.
   /// </summary>
   public void OnEnable()
   {
      RegisterForUnityHooks();
      m_RegisteredForEvents = true;
   }
   
   /// <summary>
   /// Removes every handler from the minigame and the owner components, and clears the flag. The
   /// next OnEnable therefore treats all subscriptions as missing and adds them back exactly once.
   /// </summary>
   public void OnDisable()
   {
      UnregisterEventListeners();
      m_RegisteredForEvents = false;
   }
   
   /// <summary>
   /// Each Driven or DrivenDelay flag is set when its node starts. The flag stays true while the
   /// node's own Driven or DrivenDelay call returns true. Polling these nodes once per frame lets
   /// delays finish and list loops continue after the frame that started them. Without this loop,
   /// no AfterDelay, Done or later Iteration branch would ever fire.
   /// </summary>
   public void Update()
   {
      SyncEventListeners();
      if (logic_uScriptAct_Delay_DrivenDelay_5)
      {
         Relay_DrivenDelay_5();
      }
      if (logic_uScriptAct_ForEachListGameObjectAuto_Driven_7)
      {
         Relay_Driven_7();
      }
      if (logic_uScriptAct_ForEachListGameObjectAuto_Driven_11)
      {
         Relay_Driven_11();
      }
      if (logic_uScriptAct_Delay_DrivenDelay_12)
      {
         Relay_DrivenDelay_12();
      }
      if (logic_uScriptAct_Delay_DrivenDelay_16)
      {
         Relay_DrivenDelay_16();
      }
      if (logic_uScriptAct_Delay_DrivenDelay_22)
      {
         Relay_DrivenDelay_22();
      }
   }
   
   public void OnDestroy()
   {
   }
   
   /// <summary>
   /// Saves the sender and the event name before relaying. Relay_OnCustomEvent_1 reads only the
   /// name, copying it into local_3_System_String, which the three string comparisons then test.
   /// </summary>
   void Instance_OnCustomEvent_1(object o, uScript_CustomEvent.CustomEventBoolArgs e)
   {
      /* pass incoming arguments onto the Graph */
      event_UnityEngine_GameObject_Sender_1 = e.Sender;
      event_UnityEngine_GameObject_EventName_1 = e.EventName;
      
      Relay_OnCustomEvent_1();
   }
   /// <summary>
   /// Fires when the owner's uScript_Global raises uScriptStart. This is the only entry into the
   /// startup chain that locates the minigame and requests the first round.
   /// </summary>
   void Instance_uScriptStart_6(object o, System.EventArgs e)
   {
      Relay_uScriptStart_6();
   }
   void Instance_uScriptLateStart_6(object o, System.EventArgs e)
   {
      Relay_uScriptLateStart_6();
   }
   /// <summary>
   /// Subscribed on the Minigame component of local_18_UnityEngine_GameObject. It re-reads whether
   /// the results screen is active each time the minigame reports a change of result state.
   /// </summary>
   void Instance_OnResultStateChanged_34(object o, System.EventArgs e)
   {
      Relay_OnResultStateChanged_34();
   }
   /// <summary>
   /// Raised by the owner's uScript_Input. Relay_In_38 then filters the event down to a Mouse0
   /// key-down before anything else reacts.
   /// </summary>
   void Instance_KeyEvent_39(object o, System.EventArgs e)
   {
      Relay_KeyEvent_39();
   }
   #endregion
   
   #region Hooks
   
   /// <summary>
   /// Reads the enabled state of the SpriteRenderer on the current target,
   /// local_10_UnityEngine_GameObject. It returns false when that object has no SpriteRenderer, so
   /// a missing renderer reads the same as a hidden one.
   /// </summary>
   bool property_enabled_Detox_ScriptEditor_Parameter_enabled_8_Get_Refresh()
   {
      UnityEngine.SpriteRenderer component = local_10_UnityEngine_GameObject.GetComponent<UnityEngine.SpriteRenderer>();
      if ((UnityEngine.Object)null != component)
      {
         return component.enabled;
      }
      return false;
   }
   
   /// <summary>
   /// Writes the cached enabled value to the current target's SpriteRenderer. Relay_True_9 and
   /// Relay_False_9 call it straight after they set the cache. Objects without a SpriteRenderer are
   /// skipped silently.
   /// </summary>
   void property_enabled_Detox_ScriptEditor_Parameter_enabled_8_Set_Refresh()
   {
      UnityEngine.SpriteRenderer component = local_10_UnityEngine_GameObject.GetComponent<UnityEngine.SpriteRenderer>();
      if ((UnityEngine.Object)null != component)
      {
         component.enabled = property_enabled_Detox_ScriptEditor_Parameter_enabled_8;
      }
   }
   
   /// <summary>
   /// Returns a fresh array copied from shuffled_list on the owner's WoS_targetselection_Component.
   /// If that component is absent it returns an empty array, so the loops over it have no items.
   /// The owner must already be set, which SyncUnityHooks does in Start.
   /// </summary>
   UnityEngine.GameObject[] property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Get_Refresh()
   {
      WoS_targetselection_Component component = owner_Connection_4.GetComponent<WoS_targetselection_Component>();
      if ((UnityEngine.Object)null != component)
      {
         return new System.Collections.Generic.List<UnityEngine.GameObject>(component.shuffled_list).ToArray();
      }
      return new UnityEngine.GameObject[0];
   }
   
   /// <summary>
   /// Copies the local cached array back into the component's shuffled_list as a new array, so the
   /// component never shares the array held in this class.
   /// </summary>
   void property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Set_Refresh()
   {
      WoS_targetselection_Component component = owner_Connection_4.GetComponent<WoS_targetselection_Component>();
      if ((UnityEngine.Object)null != component)
      {
         component.shuffled_list = new System.Collections.Generic.List<UnityEngine.GameObject>(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33).ToArray();
      }
   }
   
   /// <summary>
   /// Rechecks the tracked objects against their previous values. The m_RegisteredForEvents ==
   /// false clause forces every check to pass while the class is not yet registered.
   /// </summary>
   void SyncUnityHooks()
   {
      SyncEventListeners();
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false)
      {
         local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      // When the minigame object changes, the handler comes off the old object's Minigame before
      // it goes onto the new one. Otherwise a replaced minigame would keep calling into this
      // graph, and repeated syncs on the same object could add the handler twice.
      if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject || m_RegisteredForEvents == false)
      {
         if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject_previous)
         {
            Minigame previousMinigame = local_18_UnityEngine_GameObject_previous.GetComponent<Minigame>();
            if ((UnityEngine.Object)null != previousMinigame)
            {
               previousMinigame.OnResultStateChanged -= new DefaultHandler(Instance_OnResultStateChanged_34);
            }
         }
         local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
         if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject)
         {
            Minigame minigame = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
            if ((UnityEngine.Object)null != minigame)
            {
               minigame.OnResultStateChanged += new DefaultHandler(Instance_OnResultStateChanged_34);
            }
         }
      }
      // The owner is taken from parentGameObject only while it is unset or the class is
      // unregistered. The owner listeners are added only when that parent exists.
      if ((UnityEngine.Object)null == owner_Connection_4 || m_RegisteredForEvents == false)
      {
         owner_Connection_4 = parentGameObject;
         if ((UnityEngine.Object)null != owner_Connection_4)
         {
            RegisterOwnerListeners();
         }
      }
   }
   
   /// <summary>
   /// Has the same minigame handling as SyncUnityHooks. The owner part differs: it never reassigns
   /// owner_Connection_4 and re-registers only when the class is unregistered and the owner is
   /// known. This matches the re-enable case after OnDisable.
   /// </summary>
   void RegisterForUnityHooks()
   {
      SyncEventListeners();
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false)
      {
         local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject || m_RegisteredForEvents == false)
      {
         if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject_previous)
         {
            Minigame previousMinigame = local_18_UnityEngine_GameObject_previous.GetComponent<Minigame>();
            if ((UnityEngine.Object)null != previousMinigame)
            {
               previousMinigame.OnResultStateChanged -= new DefaultHandler(Instance_OnResultStateChanged_34);
            }
         }
         local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
         if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject)
         {
            Minigame minigame = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
            if ((UnityEngine.Object)null != minigame)
            {
               minigame.OnResultStateChanged += new DefaultHandler(Instance_OnResultStateChanged_34);
            }
         }
      }
      // Both conditions are needed. On the first OnEnable the owner is still null, so registration
      // is left to Start. While already registered, running again would attach duplicate handlers.
      if (m_RegisteredForEvents == false && (UnityEngine.Object)null != owner_Connection_4)
      {
         RegisterOwnerListeners();
      }
   }
   
   /// <summary>
   /// Each of the three helper components is fetched from the owner, or added to it if missing,
   /// before its handler is attached. The graph therefore receives custom events, start events and
   /// key events even if the owner object carried none of these components.
   /// </summary>
   void RegisterOwnerListeners()
   {
      uScript_CustomEvent customEvent = owner_Connection_4.GetComponent<uScript_CustomEvent>();
      if ((UnityEngine.Object)null == customEvent)
      {
         customEvent = owner_Connection_4.AddComponent<uScript_CustomEvent>();
      }
      if ((UnityEngine.Object)null != customEvent)
      {
         customEvent.OnCustomEvent += new uScript_CustomEvent.uScriptEventHandler(Instance_OnCustomEvent_1);
      }
      uScript_Global global = owner_Connection_4.GetComponent<uScript_Global>();
      if ((UnityEngine.Object)null == global)
      {
         global = owner_Connection_4.AddComponent<uScript_Global>();
      }
      if ((UnityEngine.Object)null != global)
      {
         global.uScriptStart += new uScript_Global.uScriptEventHandler(Instance_uScriptStart_6);
         global.uScriptLateStart += new uScript_Global.uScriptEventHandler(Instance_uScriptLateStart_6);
      }
      uScript_Input input = owner_Connection_4.GetComponent<uScript_Input>();
      if ((UnityEngine.Object)null == input)
      {
         input = owner_Connection_4.AddComponent<uScript_Input>();
      }
      if ((UnityEngine.Object)null != input)
      {
         input.KeyEvent += new uScript_Input.uScriptEventHandler(Instance_KeyEvent_39);
      }
   }
   
   void SyncEventListeners()
   {
   }
   
   /// <summary>
   /// Detaches from the current minigame and from whatever helper components the owner still has.
   /// It never removes the components that RegisterOwnerListeners may have added.
   /// </summary>
   void UnregisterEventListeners()
   {
      if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject)
      {
         Minigame minigame = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
         if ((UnityEngine.Object)null != minigame)
         {
            minigame.OnResultStateChanged -= new DefaultHandler(Instance_OnResultStateChanged_34);
         }
      }
      if ((UnityEngine.Object)null != owner_Connection_4)
      {
         uScript_CustomEvent customEvent = owner_Connection_4.GetComponent<uScript_CustomEvent>();
         if ((UnityEngine.Object)null != customEvent)
         {
            customEvent.OnCustomEvent -= new uScript_CustomEvent.uScriptEventHandler(Instance_OnCustomEvent_1);
         }
         uScript_Global global = owner_Connection_4.GetComponent<uScript_Global>();
         if ((UnityEngine.Object)null != global)
         {
            global.uScriptStart -= new uScript_Global.uScriptEventHandler(Instance_uScriptStart_6);
            global.uScriptLateStart -= new uScript_Global.uScriptEventHandler(Instance_uScriptLateStart_6);
         }
         uScript_Input input = owner_Connection_4.GetComponent<uScript_Input>();
         if ((UnityEngine.Object)null != input)
         {
            input.KeyEvent -= new uScript_Input.uScriptEventHandler(Instance_KeyEvent_39);
         }
      }
   }
   #endregion
   
   #region Methods
   
   /// <summary>
   /// Sends "generateNewRound" using the send group and sender stored in the fields for this node.
   /// It is called after the startup delay, and again whenever the results wait loop sees that the
   /// results screen is closed.
   /// </summary>
   void Relay_SendCustomEvent_0()
   {
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_0.SendCustomEvent( logic_uScriptAct_SendCustomEvent_EventName_0, (uScriptCustomEvent.SendGroup)logic_uScriptAct_SendCustomEvent_sendGroup_0, logic_uScriptAct_SendCustomEvent_EventSender_0 );
   }
   
   
   
   /// <summary>
   /// A custom event has been made with a corresponding name and/or GameObject filter .
   /// </summary>
   void Relay_OnCustomEvent_1()
   {
      /* automatically generated to show Save value node */
      local_3_System_String = event_UnityEngine_GameObject_EventName_1;
      
      // Every custom event reaching the owner passes through here. The name decides the branch:
      // "newRoundReady" hides the targets, "RoundWin" starts the results wait, and "RoundLose"
      // ends the session after a delay. Any other name matches none of the three comparisons and
      // does nothing.
      Relay_In_2();
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met See if two Strings are the same
   /// </summary>
   void Relay_In_2()
   {
      // The comparison reads local_3_System_String rather than the event field. Because of this,
      // later comparisons in the same chain see the same saved name.
      logic_uScriptCon_CompareString_A_2 = local_3_System_String;
      logic_uScriptCon_CompareString_uScriptCon_CompareString_2.In(logic_uScriptCon_CompareString_A_2, logic_uScriptCon_CompareString_B_2
         );

      bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_2.Same;
      bool test1 = logic_uScriptCon_CompareString_uScriptCon_CompareString_2.Different;
      
      // On "newRoundReady" the graph walks the shuffled target list, hiding each target, and then
      // starts the instruction delay.
      if ( test == true )
      {
         Relay_In_7();
      }
      
      // Otherwise the name falls through to the "RoundWin" test. A "RoundLose" event travels
      // through Relay_In_14 and on to Relay_In_15, failing both earlier tests first.
      if ( test1 == true )
      {
         Relay_In_14();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Introduce a Delay (Milliseconds and/or Frames)
   /// </summary>
   void Relay_In_5()
   {
      // Starts the instruction delay with a Duration of 6 and SingleFrame false. This is three
      // times the Duration of 2 set on the other three delays. DrivenDelay_5 is set so that Update
      // keeps polling the node.
      logic_uScriptAct_Delay_uScriptAct_Delay_5.In(logic_uScriptAct_Delay_Duration_5, logic_uScriptAct_Delay_SingleFrame_5);
      logic_uScriptAct_Delay_DrivenDelay_5 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_5.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_5.AfterDelay;
      bool test2 = logic_uScriptAct_Delay_uScriptAct_Delay_5.Stopped;
      
      // The Immediate output marks the start of the instruction phase. While
      // local_in_instruction_phase_System_Boolean is true, a Mouse0 press in Relay_In_37 can skip
      // the rest of this delay.
      if ( test == true )
      {
         Relay_True_35();
      }
      
      // When the delay ends, the targets are shown again, "RoundStart" is sent, and the
      // instruction flag is cleared, in that order. A click that arrives after this point is
      // ignored, because Relay_In_37 sees false.
      if ( test1 == true )
      {
         Relay_In_11();
         Relay_SendCustomEvent_13();
         Relay_False_35();
      }
      
      // A stopped delay also clears the instruction flag. After a skip by click or by
      // "playerQuit", the phase therefore cannot stay marked as active.
      if ( test2 == true )
      {
         Relay_False_35();
      }
      
   }
   
   /// <summary>
   /// Stop the current instance of this node from doing anything further. (Clears Out pin)
   /// </summary>
   void Relay_Stop_5()
   {
      // Stops the instruction delay and then reacts to the same three outputs as Relay_In_5.
      // Whatever flags the node reports after Stop decide whether targets are shown or the flag is
      // cleared here, in addition to what the caller does next.
      logic_uScriptAct_Delay_uScriptAct_Delay_5.Stop(logic_uScriptAct_Delay_Duration_5, logic_uScriptAct_Delay_SingleFrame_5);
      logic_uScriptAct_Delay_DrivenDelay_5 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_5.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_5.AfterDelay;
      bool test2 = logic_uScriptAct_Delay_uScriptAct_Delay_5.Stopped;
      
      if ( test == true )
      {
         Relay_True_35();
      }
      
      if ( test1 == true )
      {
         Relay_In_11();
         Relay_SendCustomEvent_13();
         Relay_False_35();
      }
      
      if ( test2 == true )
      {
         Relay_False_35();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In and Relay_Out if the delay pin is driven.
   /// </summary>
   void Relay_DrivenDelay_5()
   {
      // Update calls this method while the flag is true. The call refreshes the flag from the
      // node, and the output branches run only while the node still reports being driven. After
      // that the Update check skips it.
      logic_uScriptAct_Delay_DrivenDelay_5 = logic_uScriptAct_Delay_uScriptAct_Delay_5.DrivenDelay();
      if (logic_uScriptAct_Delay_DrivenDelay_5)
      {
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_5.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_5.AfterDelay;
      bool test2 = logic_uScriptAct_Delay_uScriptAct_Delay_5.Stopped;
      
      if ( test == true )
      {
         Relay_True_35();
      }
      
      if ( test1 == true )
      {
         Relay_In_11();
         Relay_SendCustomEvent_13();
         Relay_False_35();
      }
      
      if ( test2 == true )
      {
         Relay_False_35();
      }
      
      }
      
      
   }
   
   void Relay_uScriptStart_6()
   {
      // Startup runs through the first 2-unit delay. Its Immediate output looks up the minigame
      // and starts a session; its AfterDelay output asks for the first round.
      Relay_In_16();
   }
   
   /// <summary>
   /// Nothing is connected to the late-start event, although Instance_uScriptLateStart_6 is still
   /// subscribed and relays here.
   /// </summary>
   void Relay_uScriptLateStart_6()
   {
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met New node
   /// </summary>
   void Relay_In_7()
   {
      // The list is rebuilt from the target-selection component on every call, so changes to
      // shuffled_list between frames are picked up by Relay_Driven_7 as well.
      System.Collections.Generic.List<UnityEngine.GameObject> gameObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
      gameObjects.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Get_Refresh());
      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_7 = gameObjects.ToArray();
      // The node's In call returns the current object and index through its out parameters. The
      // object is then stored as local_10_UnityEngine_GameObject, so the SpriteRenderer hooks act
      // on that object.
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_7, out logic_uScriptAct_ForEachListGameObjectAuto_go_7, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_7);
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_7 = true;
      /* automatically generated to show Save value node */
      local_10_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_7;
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false) {
      local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      
      bool test = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.Done;
      bool test1 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.Iteration;
      
      // When the node reports Done, the hiding pass is over and the instruction delay in
      // Relay_In_5 starts.
      if ( test == true )
      {
         Relay_In_5();
      }
      
      // For each Iteration, the current target's SpriteRenderer is disabled through Relay_False_9.
      // For example, a list of three targets hides all three over successive node outputs, as the
      // node reports them.
      if ( test1 == true )
      {
         Relay_False_9();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In_7 and Relay_Out_7 if the driven pin is driven.
   /// </summary>
   void Relay_Driven_7()
   {
      System.Collections.Generic.List<UnityEngine.GameObject> gameObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
      gameObjects.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Get_Refresh());
      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_7 = gameObjects.ToArray();
      // Update keeps asking the node for its next element while Driven returns true. Each result
      // repeats the store, then the Done or Iteration handling that Relay_In_7 performs.
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_7 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_7, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_7);
      if (logic_uScriptAct_ForEachListGameObjectAuto_Driven_7)
      {
      /* automatically generated to show Save value node */
      local_10_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_7;
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false) {
      local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      
      bool test = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.Done;
      bool test1 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7.Iteration;
      
      if ( test == true )
      {
         Relay_In_5();
      }
      
      if ( test1 == true )
      {
         Relay_False_9();
      }
      
      }
      
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_True_9()
   {
      // Sets the cached enabled value to true through the SetBool node and pushes it to the
      // current target's SpriteRenderer. The result is that the target becomes visible.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_9.True(out logic_uScriptAct_SetBool_Target_9);
      property_enabled_Detox_ScriptEditor_Parameter_enabled_8 = logic_uScriptAct_SetBool_Target_9;
      property_enabled_Detox_ScriptEditor_Parameter_enabled_8_Set_Refresh();
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_False_9()
   {
      // The same path with false, which hides the current target.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_9.False(out logic_uScriptAct_SetBool_Target_9);
      property_enabled_Detox_ScriptEditor_Parameter_enabled_8 = logic_uScriptAct_SetBool_Target_9;
      property_enabled_Detox_ScriptEditor_Parameter_enabled_8_Set_Refresh();
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met New node
   /// </summary>
   void Relay_In_11()
   {
      System.Collections.Generic.List<UnityEngine.GameObject> gameObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
      gameObjects.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Get_Refresh());
      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = gameObjects.ToArray();
      // This second list loop uses its own node and fields, which are separate from those of loop
      // 7. Showing and hiding can therefore each be in progress without sharing an index, although
      // both write local_10_UnityEngine_GameObject.
      logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.In(logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11, out logic_uScriptAct_ForEachListGameObjectAuto_go_11, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11);
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = true;
      /* automatically generated to show Save value node */
      local_10_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_11;
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false) {
      local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      
      // Only Iteration is wired here: each element is made visible, and completion of the loop
      // triggers nothing.
      bool test = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Iteration;
      
      if ( test == true )
      {
         Relay_True_9();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In_11 and Relay_Out_11 if the driven pin is driven.
   /// </summary>
   void Relay_Driven_11()
   {
      System.Collections.Generic.List<UnityEngine.GameObject> gameObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
      gameObjects.AddRange(property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33_Get_Refresh());
      logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = gameObjects.ToArray();
      // Keeps the showing pass going frame by frame. This mirrors Relay_Driven_7, except that it
      // only enables renderers.
      logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Driven(out logic_uScriptAct_ForEachListGameObjectAuto_go_11, out logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11);
      if (logic_uScriptAct_ForEachListGameObjectAuto_Driven_11)
      {
      /* automatically generated to show Save value node */
      local_10_UnityEngine_GameObject = logic_uScriptAct_ForEachListGameObjectAuto_go_11;
      if (local_10_UnityEngine_GameObject_previous != local_10_UnityEngine_GameObject || m_RegisteredForEvents == false) {
      local_10_UnityEngine_GameObject_previous = local_10_UnityEngine_GameObject;
      }
      
      bool test = logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11.Iteration;
      
      if ( test == true )
      {
         Relay_True_9();
      }
      
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Introduce a Delay (Milliseconds and/or Frames)
   /// </summary>
   void Relay_In_12()
   {
      // This delay follows a "RoundLose" event. When it ends, Relay_EndSession_20 ends the
      // minigame session and then enters the results wait loop.
      logic_uScriptAct_Delay_uScriptAct_Delay_12.In(logic_uScriptAct_Delay_Duration_12, logic_uScriptAct_Delay_SingleFrame_12);
      logic_uScriptAct_Delay_DrivenDelay_12 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_12.AfterDelay;
      
      if ( test == true )
      {
         Relay_EndSession_20();
      }
      
   }
   
   /// <summary>
   /// Stop the current instance of this node from doing anything further. (Clears Out pin)
   /// </summary>
   void Relay_Stop_12()
   {
      logic_uScriptAct_Delay_uScriptAct_Delay_12.Stop(logic_uScriptAct_Delay_Duration_12, logic_uScriptAct_Delay_SingleFrame_12);
      logic_uScriptAct_Delay_DrivenDelay_12 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_12.AfterDelay;
      
      if ( test == true )
      {
         Relay_EndSession_20();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In and Relay_Out if the delay pin is driven.
   /// </summary>
   void Relay_DrivenDelay_12()
   {
      // The per-frame continuation of the lose delay. It ends the session only once, when the node
      // reports AfterDelay while still driven.
      logic_uScriptAct_Delay_DrivenDelay_12 = logic_uScriptAct_Delay_uScriptAct_Delay_12.DrivenDelay();
      if (logic_uScriptAct_Delay_DrivenDelay_12)
      {
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_12.AfterDelay;
      
      if ( test == true )
      {
         Relay_EndSession_20();
      }
      
      }
      
      
   }
   
   /// <summary>
   /// Send a specific Custom Event, Use Graph Event Sender for built-in targeting options or refer to uScriptCustomEvent.cs script for options..
   /// (Note: Graph Event Sender does not use the Game Object Input Field if a Sender Connection is available).
   /// </summary>
   void Relay_SendCustomEvent_13()
   {
      // Sends "RoundStart" through the node's own send group and sender fields. It is called when
      // the instruction delay ends, and when a click or the quit path cuts that delay short.
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_13.SendCustomEvent( logic_uScriptAct_SendCustomEvent_EventName_13, (uScriptCustomEvent.SendGroup)logic_uScriptAct_SendCustomEvent_sendGroup_13, logic_uScriptAct_SendCustomEvent_EventSender_13 );
   }
   
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met See if two Strings are the same
   /// </summary>
   void Relay_In_14()
   {
      // The second string test in the chain, against "RoundWin". It reads the same saved event
      // name that Relay_In_2 tested.
      logic_uScriptCon_CompareString_A_14 = local_3_System_String;
      logic_uScriptCon_CompareString_uScriptCon_CompareString_14.In(logic_uScriptCon_CompareString_A_14, logic_uScriptCon_CompareString_B_14
         );

      bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_14.Same;
      bool test1 = logic_uScriptCon_CompareString_uScriptCon_CompareString_14.Different;
      
      // A win goes straight to the results wait loop, without ending the session. Only the lose
      // path and the quit path call EndSession.
      if ( test == true )
      {
         Relay_In_22();
      }
      
      if ( test1 == true )
      {
         // For any name that is neither "newRoundReady" nor "RoundWin", the last check is whether
         // it is "RoundLose".
         Relay_In_15();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met See if two Strings are the same
   /// </summary>
   void Relay_In_15()
   {
      logic_uScriptCon_CompareString_A_15 = local_3_System_String;
      logic_uScriptCon_CompareString_uScriptCon_CompareString_15.In(logic_uScriptCon_CompareString_A_15, logic_uScriptCon_CompareString_B_15
         );

      // The Different output is not connected. An event name that matches none of the three
      // strings stops the chain here.
      bool test = logic_uScriptCon_CompareString_uScriptCon_CompareString_15.Same;
      
      if ( test == true )
      {
         // The lose delay starts before the profile flag is set. Relay_SetProfileBool_19 uses
         // local_18_UnityEngine_GameObject, which is assigned by Relay_In_17 during startup.
         Relay_In_12();
         Relay_SetProfileBool_19();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Introduce a Delay (Milliseconds and/or Frames)
   /// </summary>
   void Relay_In_16()
   {
      // The startup delay, Duration 2. It is started from the uScriptStart event and polled by
      // Update through DrivenDelay_16.
      logic_uScriptAct_Delay_uScriptAct_Delay_16.In(logic_uScriptAct_Delay_Duration_16, logic_uScriptAct_Delay_SingleFrame_16);
      logic_uScriptAct_Delay_DrivenDelay_16 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_16.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_16.AfterDelay;
      
      // The Immediate output looks up the minigame object at once, so the session starts before
      // the first "generateNewRound" request goes out.
      if ( test == true )
      {
         Relay_In_17();
      }
      
      if ( test1 == true )
      {
         Relay_SendCustomEvent_0();
      }
      
   }
   
   /// <summary>
   /// Stop the current instance of this node from doing anything further. (Clears Out pin)
   /// </summary>
   void Relay_Stop_16()
   {
      logic_uScriptAct_Delay_uScriptAct_Delay_16.Stop(logic_uScriptAct_Delay_Duration_16, logic_uScriptAct_Delay_SingleFrame_16);
      logic_uScriptAct_Delay_DrivenDelay_16 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_16.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_16.AfterDelay;
      
      if ( test == true )
      {
         Relay_In_17();
      }
      
      if ( test1 == true )
      {
         Relay_SendCustomEvent_0();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In and Relay_Out if the delay pin is driven.
   /// </summary>
   void Relay_DrivenDelay_16()
   {
      logic_uScriptAct_Delay_DrivenDelay_16 = logic_uScriptAct_Delay_uScriptAct_Delay_16.DrivenDelay();
      if (logic_uScriptAct_Delay_DrivenDelay_16)
      {
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_16.Immediate;
      bool test1 = logic_uScriptAct_Delay_uScriptAct_Delay_16.AfterDelay;
      
      if ( test == true )
      {
         Relay_In_17();
      }
      
      if ( test1 == true )
      {
         Relay_SendCustomEvent_0();
      }
      
      }
      
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Searches for gameobject via name, returns gameobject by name
   /// </summary>
   void Relay_In_17()
   {
      // Looks up the object named "MinigameWheelOfStuff" and stores it as
      // local_18_UnityEngine_GameObject. All Minigame calls in this class go through that field.
      logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_17.In(logic_uScriptAct_GetGameObjectByName_Name_17, out logic_uScriptAct_GetGameObjectByName_gameObject_17);
      /* automatically generated to show Save value node */
      local_18_UnityEngine_GameObject = logic_uScriptAct_GetGameObjectByName_gameObject_17;
      // Moves the OnResultStateChanged handler from the previously found minigame object to the
      // new one. This is the same swap that SyncUnityHooks performs, so the handler is on only one
      // object at a time.
      if (local_18_UnityEngine_GameObject_previous != local_18_UnityEngine_GameObject || m_RegisteredForEvents == false) {
      if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject_previous) {
         Minigame minigame = local_18_UnityEngine_GameObject_previous.GetComponent<Minigame>();
         if ((UnityEngine.Object)null != minigame) {
            minigame.OnResultStateChanged -= new DefaultHandler(Instance_OnResultStateChanged_34);
         }
      }
      local_18_UnityEngine_GameObject_previous = local_18_UnityEngine_GameObject;
      if ((UnityEngine.Object)null != local_18_UnityEngine_GameObject) {
         Minigame minigame = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
         if ((UnityEngine.Object)null != minigame) {
            minigame.OnResultStateChanged += new DefaultHandler(Instance_OnResultStateChanged_34);
         }
      }
      }
      
      // The session starts only if the lookup reports that an object was found. If it was not, the
      // graph does nothing further on this branch.
      bool test = logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_17.GameObjectFound;
      
      if ( test == true )
      {
         Relay_StartSession_21();
      }
      
   }
   
   /// <summary>
   /// Call method 'SetProfileBool' on 'UnityEngine.GameObject'. SetProfileBool(name) - Requires that a profile has been loaded or created and
   /// with a bool added with the name specified. Method returns void.
   /// </summary>
   void Relay_SetProfileBool_19()
   {
      // Marks the profile flag "played_wheelofstuff" on the minigame's Minigame component. The
      // call is skipped if that component is missing.
      Minigame component = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
      if ((UnityEngine.Object)null != component)
      {
         ((Minigame)component).SetProfileBool(method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_19);
      }
      
   }
   
   /// <summary>
   /// Ends the minigame session if the Minigame component is present, then always enters the
   /// results wait loop. Both the lose delay and the quit path end up polling the results screen.
   /// </summary>
   void Relay_EndSession_20()
   {
      /* Attempting to cast generic script node output to target script type to be able access script node properties. */
      Minigame component = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
      if ((UnityEngine.Object)null != component)
      {
         component.EndSession();
      }
      

      
      // Starts a 2-unit delay whose end checks results_screen_displaying. The loop repeats while
      // that flag is true.
      Relay_In_22();
   }
   
   /// <summary>
   /// Starts a session on the Minigame component of the found object. It is reached from startup
   /// and each time the results wait loop sees the results screen closed.
   /// </summary>
   void Relay_StartSession_21()
   {
      /* Attempting to cast generic script node output to target script type to be able access script node properties. */
      Minigame component = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
      if ((UnityEngine.Object)null != component)
      {
         component.StartSession();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Introduce a Delay (Milliseconds and/or Frames)
   /// </summary>
   void Relay_In_22()
   {
      // One cycle of the results wait loop. Each cycle restarts delay 22, and when the delay ends
      // Relay_In_23 checks the flag.
      logic_uScriptAct_Delay_uScriptAct_Delay_22.In(logic_uScriptAct_Delay_Duration_22, logic_uScriptAct_Delay_SingleFrame_22);
      logic_uScriptAct_Delay_DrivenDelay_22 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_22.AfterDelay;
      
      // AfterDelay is read immediately after In. The per-frame end of the delay arrives through
      // Relay_DrivenDelay_22 from Update.
      if ( test == true )
      {
         Relay_In_23();
      }
      
   }
   
   /// <summary>
   /// Stop the current instance of this node from doing anything further. (Clears Out pin)
   /// </summary>
   void Relay_Stop_22()
   {
      logic_uScriptAct_Delay_uScriptAct_Delay_22.Stop(logic_uScriptAct_Delay_Duration_22, logic_uScriptAct_Delay_SingleFrame_22);
      logic_uScriptAct_Delay_DrivenDelay_22 = true;
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_22.AfterDelay;
      
      if ( test == true )
      {
         Relay_In_23();
      }
      
   }
   
   /// <summary>
   /// Method to trigger Relay_In and Relay_Out if the delay pin is driven.
   /// </summary>
   void Relay_DrivenDelay_22()
   {
      logic_uScriptAct_Delay_DrivenDelay_22 = logic_uScriptAct_Delay_uScriptAct_Delay_22.DrivenDelay();
      if (logic_uScriptAct_Delay_DrivenDelay_22)
      {
      bool test = logic_uScriptAct_Delay_uScriptAct_Delay_22.AfterDelay;
      
      if ( test == true )
      {
         Relay_In_23();
      }
      
      }
      
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met False if condition not met, otherwise True if the variable is equal to Bool.
   /// </summary>
   void Relay_In_23()
   {
      // The test reads the public field results_screen_displaying. That field is set only by
      // Relay_True_26 and Relay_False_26, after a change of result state.
      logic_uScriptCon_CompareBool_Bool_23 = results_screen_displaying;
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_23.In(logic_uScriptCon_CompareBool_Bool_23);
      bool test = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_23.True;
      bool test1 = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_23.False;
      
      // While results are on screen, the loop restarts the delay, rechecking after each 2-unit
      // delay.
      if ( test == true )
      {
         Relay_In_22();
      }
      
      // Once the screen is closed, a new round is requested and a session is started, in that
      // order. For example, a results screen that closes during the second delay cycle is seen at
      // the end of that cycle.
      if ( test1 == true )
      {
         Relay_SendCustomEvent_0();
         Relay_StartSession_21();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met False if condition not met, otherwise True if the variable is equal to Bool.
   /// </summary>
   void Relay_In_24()
   {
      // Tests the saved GetPlayerQuitGame result. Only the True output is wired, so a player who
      // stays causes nothing here.
      logic_uScriptCon_CompareBool_Bool_24 = local_29_System_Boolean;
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_24.In(logic_uScriptCon_CompareBool_Bool_24);
      bool test = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_24.True;
      
      // On quit, "playerQuit" is sent first, then the session ends and the results wait loop
      // starts through Relay_EndSession_20.
      if ( test == true )
      {
         Relay_SendCustomEvent_28();
         Relay_EndSession_20();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met False if condition not met, otherwise True if the variable is equal to Bool.
   /// </summary>
   void Relay_In_25()
   {
      // Copies the saved GetResultScreenActive result into results_screen_displaying through one
      // SetBool node. The branch is taken on the current value of local_30_System_Boolean.
      logic_uScriptCon_CompareBool_Bool_25 = local_30_System_Boolean;
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_25.In(logic_uScriptCon_CompareBool_Bool_25);
      bool test = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_25.True;
      bool test1 = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_25.False;
      
      if ( test == true )
      {
         Relay_True_26();
      }
      
      if ( test1 == true )
      {
         Relay_False_26();
      }
      
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_True_26()
   {
      // Sets results_screen_displaying to true. Relay_GetPlayerQuitGame_31 then runs only if the
      // node reports SetTrue.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_26.True(out logic_uScriptAct_SetBool_Target_26);
      results_screen_displaying = logic_uScriptAct_SetBool_Target_26;
      bool test = logic_uScriptAct_SetBool_uScriptAct_SetBool_26.SetTrue;
      
      if ( test == true )
      {
         Relay_GetPlayerQuitGame_31();
      }
      
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_False_26()
   {
      // Sets results_screen_displaying to false. The follow-up is gated on the same SetTrue output
      // of node 26 that the true branch checks.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_26.False(out logic_uScriptAct_SetBool_Target_26);
      results_screen_displaying = logic_uScriptAct_SetBool_Target_26;
      bool test = logic_uScriptAct_SetBool_uScriptAct_SetBool_26.SetTrue;
      
      if ( test == true )
      {
         Relay_GetPlayerQuitGame_31();
      }
      
   }
   
   /// <summary>
   /// Call method 'GetResultScreenActive' on 'UnityEngine.GameObject'. GetResultScreenActive() - Returns a bool of the gameobject is displaying the results or result panel is active.
   /// </summary>
   void Relay_GetResultScreenActive_27()
   {
      // If the Minigame component is missing, the return field keeps its last value. In that case
      // local_30_System_Boolean repeats the previous reading rather than turning false.
      Minigame component = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
      if ((UnityEngine.Object)null != component)
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_27 = ((Minigame)component).GetResultScreenActive();
      }
      
      /* automatically generated to show Save value node */
      local_30_System_Boolean = method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_27;
      
      Relay_In_25();
   }
   
   /// <summary>
   /// Send a specific Custom Event, Use Graph Event Sender for built-in targeting options or refer to uScriptCustomEvent.cs script for options..
   /// (Note: Graph Event Sender does not use the Game Object Input Field if a Sender Connection is available).
   /// </summary>
   void Relay_SendCustomEvent_28()
   {
      // Sends "playerQuit" through node 28's own send group and sender fields.
      logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_28.SendCustomEvent( logic_uScriptAct_SendCustomEvent_EventName_28, (uScriptCustomEvent.SendGroup)logic_uScriptAct_SendCustomEvent_sendGroup_28, logic_uScriptAct_SendCustomEvent_EventSender_28 );
         // After the send, the instruction delay is stopped and the targets are shown again, the
         // same pair of actions a Mouse0 skip performs.
         bool test = logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_28.Out;
         
         if ( test == true )
         {
            Relay_Stop_5();
            Relay_In_11();
         }
         
   }
   
   /// <summary>
   /// Call method 'GetPlayerQuitGame' on 'UnityEngine.GameObject'. GetPlayerQuitGame() - Returns a bool of the player choice to quit or not after results are being shown.
   /// </summary>
   void Relay_GetPlayerQuitGame_31()
   {
      // The same rule as Relay_GetResultScreenActive_27: without a Minigame component the previous
      // quit result is reused, and it starts out false.
      Minigame component = local_18_UnityEngine_GameObject.GetComponent<Minigame>();
      if ((UnityEngine.Object)null != component)
      {
         method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_31 = ((Minigame)component).GetPlayerQuitGame();
      }
      
      /* automatically generated to show Save value node */
      local_29_System_Boolean = method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_31;
      
      Relay_In_24();
   }
   
   /// <summary>
   /// A result-state change feeds the result-screen read, which updates the flag and may lead on to
   /// the quit check.
   /// </summary>
   void Relay_OnResultStateChanged_34()
   {
   Relay_GetResultScreenActive_27();
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_True_35()
   {
      // Marks the instruction phase as active. Relay_In_37 tests this flag before it lets a click
      // skip the delay.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_35.True(out logic_uScriptAct_SetBool_Target_35);
      local_in_instruction_phase_System_Boolean = logic_uScriptAct_SetBool_Target_35;
   }
   
   /// <summary>
   /// out method that is triggered in the same frame as the En pin is triggered.
   /// </summary>
   void Relay_False_35()
   {
      // Clears the instruction phase. It is called when the instruction delay ends or stops, so
      // later clicks are ignored.
      logic_uScriptAct_SetBool_uScriptAct_SetBool_35.False(out logic_uScriptAct_SetBool_Target_35);
      local_in_instruction_phase_System_Boolean = logic_uScriptAct_SetBool_Target_35;
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met False if condition not met, otherwise True if the variable is equal to Bool.
   /// </summary>
   void Relay_In_37()
   {
      // A Mouse0 press acts only during the instruction phase. Outside the phase the False output
      // is unwired and the press has no effect.
      logic_uScriptCon_CompareBool_Bool_37 = local_in_instruction_phase_System_Boolean;
      logic_uScriptCon_CompareBool_uScriptCon_CompareBool_37.In(logic_uScriptCon_CompareBool_Bool_37);
      bool test = logic_uScriptCon_CompareBool_uScriptCon_CompareBool_37.True;
      
      // The skip stops the instruction delay, sends "RoundStart" and shows the targets. It does
      // the same work as the delay's own AfterDelay branch, but earlier.
      if ( test == true )
      {
         Relay_Stop_5();
         Relay_SendCustomEvent_13();
         Relay_In_11();
      }
      
   }
   
   /// <summary>
   /// IN: method to trigger when compare or condition is met Input Key is filtered to prefent input error ErrorReportingKeyCodes
   /// </summary>
   void Relay_In_38()
   {
      // The filter node is fed the configured key, Mouse0, and only its KeyDown output is used.
      // Held and released states are ignored.
      logic_uScriptAct_OnInputEventFilter_uScriptAct_OnInputEventFilter_38.In(logic_uScriptAct_OnInputEventFilter_KeyCode_38);
      bool test = logic_uScriptAct_OnInputEventFilter_uScriptAct_OnInputEventFilter_38.KeyDown;
      
      if ( test == true )
      {
         Relay_In_37();
      }
      
   }
   /// <summary>
   /// Return whether a key was pressed (not necessarily changed state this frame).
   /// </summary>
   void Relay_KeyEvent_39()
   {
   // Every key event from the owner's uScript_Input is passed on to the key filter.
   Relay_In_38();
   }
   
   #endregion
   

   #region Variables
   /// <summary>
   /// Set by SetParent. SyncUnityHooks copies it into owner_Connection_4, and every owner-side
   /// subscription depends on it.
   /// </summary>
   private UnityEngine.GameObject parentGameObject = null;
   private uScript_GUI thisScriptsOnGuiListener = null;
   /// <summary>
   /// True between registration and OnDisable. While it is false, the hook methods treat every
   /// tracked object as changed and may subscribe again.
   /// </summary>
   private bool m_RegisteredForEvents = false;
   
   /// <summary>
   /// The current target from whichever list loop ran most recently. The SpriteRenderer hooks read
   /// and write this object.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.GameObject local_10_UnityEngine_GameObject = default(UnityEngine.GameObject);
   [NonSerialized()]
   private UnityEngine.GameObject local_10_UnityEngine_GameObject_previous = default(UnityEngine.GameObject);
   /// <summary>
   /// The minigame object found by name during startup. Every Minigame call and the result-state
   /// subscription use it.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.GameObject local_18_UnityEngine_GameObject = default(UnityEngine.GameObject);
   /// <summary>
   /// The object that currently holds the OnResultStateChanged handler. It is compared with the
   /// current object to decide when to move the handler.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.GameObject local_18_UnityEngine_GameObject_previous = default(UnityEngine.GameObject);
   /// <summary>
   /// The last custom event name received. The three string comparisons read it.
   /// </summary>
   [NonSerialized()]
   private System.String local_3_System_String = string.Empty;
   [NonSerialized()]
   private System.Boolean local_29_System_Boolean = (bool) false;
   [NonSerialized()]
   private System.Boolean local_30_System_Boolean = (bool)false;
   /// <summary>
   /// True only between the Immediate output of the instruction delay and that delay's end or stop.
   /// It gates the Mouse0 skip.
   /// </summary>
   [NonSerialized()]
   private System.Boolean local_in_instruction_phase_System_Boolean = (bool) false;
   /// <summary>
   /// Public, so it can be seen and edited on the component. It is written from
   /// GetResultScreenActive and read by the results wait loop.
   /// </summary>
   public System.Boolean results_screen_displaying = (bool)false;
   
   
   /// <summary>
   /// The object that owns the helper components whose events this graph listens to. Start sets it
   /// from the parent.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.GameObject owner_Connection_4 = null;
   
   [NonSerialized()]
   private UnityEngine.GameObject event_UnityEngine_GameObject_Sender_1 = null;
   [NonSerialized()]
   private System.String event_UnityEngine_GameObject_EventName_1 = string.Empty;
   
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_SendCustomEvent_EventSender_0 = null;
   
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_A_2 = (System.String) string.Empty;
   /// <summary>
   /// The event name that starts a hiding pass over the targets followed by the instruction delay.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_B_2 = (System.String) "newRoundReady";
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_SingleFrame_5 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_DrivenDelay_5 = (bool) false;
   /// <summary>
   /// The instruction delay Duration is 6. The startup, lose and results delays each use 2.
   /// </summary>
   [NonSerialized()]
   private System.Single logic_uScriptAct_Delay_Duration_5 = (float) 6f;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Immediate_5 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_AfterDelay_5 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Stopped_5 = (bool) true;
   
   [NonSerialized()]
   private UnityEngine.GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_7 = {};
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_7 = null;
   [NonSerialized()]
   private System.Int32 logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_7 = (int) 0;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Driven_7 = (bool)false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Immediate_7 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Done_7 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Iteration_7 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Target_9 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Out_9 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetTrue_9 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetFalse_9 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean property_enabled_Detox_ScriptEditor_Parameter_enabled_8 = (bool) false;
   
   [NonSerialized()]
   private UnityEngine.GameObject[] logic_uScriptAct_ForEachListGameObjectAuto_GameObjectList_11 = {};
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_ForEachListGameObjectAuto_go_11 = null;
   [NonSerialized()]
   private System.Int32 logic_uScriptAct_ForEachListGameObjectAuto_currentIndex_11 = (int) 0;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Driven_11 = (bool)false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Immediate_11 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Done_11 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_ForEachListGameObjectAuto_Iteration_11 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_SingleFrame_12 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_DrivenDelay_12 = (bool) false;
   [NonSerialized()]
   private System.Single logic_uScriptAct_Delay_Duration_12 = (float) 2f;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Immediate_12 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_AfterDelay_12 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Stopped_12 = (bool) true;
   
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_SendCustomEvent_EventSender_13 = null;
   
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_A_14 = (System.String) string.Empty;
   /// <summary>
   /// The event name that sends the graph straight into the results wait loop.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_B_14 = (System.String) "RoundWin";
   
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_A_15 = (System.String) string.Empty;
   /// <summary>
   /// The event name that starts the delayed session end and sets the profile flag.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptCon_CompareString_B_15 = (System.String) "RoundLose";
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_SingleFrame_16 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_DrivenDelay_16 = (bool) false;
   [NonSerialized()]
   private System.Single logic_uScriptAct_Delay_Duration_16 = (float) 2f;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Immediate_16 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_AfterDelay_16 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Stopped_16 = (bool) true;
   
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_GetGameObjectByName_gameObject_17 = null;
   /// <summary>
   /// The exact object name that Relay_In_17 searches for. Renaming that object in the scene would
   /// leave no session or result-state hook.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptAct_GetGameObjectByName_Name_17 = (System.String) "MinigameWheelOfStuff";
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_GetGameObjectByName_Out_17 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_GetGameObjectByName_GameObjectFound_17 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_GetGameObjectByName_GameObjectNotFound_17 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_SingleFrame_22 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_DrivenDelay_22 = (bool) false;
   [NonSerialized()]
   private System.Single logic_uScriptAct_Delay_Duration_22 = (float) 2f;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Immediate_22 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_AfterDelay_22 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_Delay_Stopped_22 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_Bool_23 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_True_23 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_False_23 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_Bool_24 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_True_24 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_False_24 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_Bool_25 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_True_25 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_False_25 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Target_26 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Out_26 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetTrue_26 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetFalse_26 = (bool) true;
   
   [NonSerialized()]
   private UnityEngine.GameObject logic_uScriptAct_SendCustomEvent_EventSender_28 = null;
   
   [NonSerialized()]
   private System.Boolean method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_27 = (bool) false;
   
   [NonSerialized()]
   private System.Boolean method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_Return_31 = (bool) false;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Target_35 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_Out_35 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetTrue_35 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SetBool_SetFalse_35 = (bool) true;
   
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_Bool_37 = (bool) false;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_True_37 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareBool_False_37 = (bool) true;
   
   /// <summary>
   /// The key the filter node accepts, the primary mouse button.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.KeyCode logic_uScriptAct_OnInputEventFilter_KeyCode_38 = (UnityEngine.KeyCode) UnityEngine.KeyCode.Mouse0;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_OnInputEventFilter_KeyDown_38 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_OnInputEventFilter_KeyHeld_38 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_OnInputEventFilter_KeyUp_38 = (bool) true;
   
   /// <summary>
   /// Requested at startup and after the results screen closes. Another object is expected to
   /// answer with "newRoundReady", which this graph handles.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptAct_SendCustomEvent_EventName_0 = (System.String) "generateNewRound";
   /// <summary>
   /// Every custom event sender in this class uses the same send group value.
   /// </summary>
   [NonSerialized()]
   private uScriptCustomEvent.SendGroup logic_uScriptAct_SendCustomEvent_sendGroup_0 = (uScriptCustomEvent.SendGroup) 2;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SendCustomEvent_Out_0 = (bool) true;
   [NonSerialized()]
   private uScriptAct_SendCustomEvent logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_0 = new uScriptAct_SendCustomEvent( );
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Same_2 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Different_2 = (bool) true;
   [NonSerialized()]
   private uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_2 = new uScriptCon_CompareString( );
   [NonSerialized()]
   private uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_5 = new uScriptAct_Delay( );
   [NonSerialized()]
   private uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_7 = new uScriptAct_ForEachListGameObjectAuto( );
   [NonSerialized()]
   private uScriptAct_SetBool logic_uScriptAct_SetBool_uScriptAct_SetBool_9 = new uScriptAct_SetBool( );
   [NonSerialized()]
   private uScriptAct_ForEachListGameObjectAuto logic_uScriptAct_ForEachListGameObjectAuto_uScriptAct_ForEachListGameObjectAuto_11 = new uScriptAct_ForEachListGameObjectAuto( );
   [NonSerialized()]
   private uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_12 = new uScriptAct_Delay( );
   /// <summary>
   /// Sent when the targets reappear, whether through the end of the instruction delay, a click
   /// skip or the quit path.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptAct_SendCustomEvent_EventName_13 = (System.String) "RoundStart";
   [NonSerialized()]
   private uScriptCustomEvent.SendGroup logic_uScriptAct_SendCustomEvent_sendGroup_13 = (uScriptCustomEvent.SendGroup) 2;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SendCustomEvent_Out_13 = (bool) true;
   [NonSerialized()]
   private uScriptAct_SendCustomEvent logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_13 = new uScriptAct_SendCustomEvent( );
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Same_14 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Different_14 = (bool) true;
   [NonSerialized()]
   private uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_14 = new uScriptCon_CompareString( );
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Same_15 = (bool) true;
   [NonSerialized()]
   private System.Boolean logic_uScriptCon_CompareString_Different_15 = (bool) true;
   [NonSerialized()]
   private uScriptCon_CompareString logic_uScriptCon_CompareString_uScriptCon_CompareString_15 = new uScriptCon_CompareString( );
   [NonSerialized()]
   private uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_16 = new uScriptAct_Delay( );
   [NonSerialized()]
   private uScriptAct_GetGameObjectByName logic_uScriptAct_GetGameObjectByName_uScriptAct_GetGameObjectByName_17 = new uScriptAct_GetGameObjectByName( );
   [NonSerialized()]
   private uScriptAct_Delay logic_uScriptAct_Delay_uScriptAct_Delay_22 = new uScriptAct_Delay( );
   [NonSerialized()]
   private uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_23 = new uScriptCon_CompareBool( );
   [NonSerialized()]
   private uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_24 = new uScriptCon_CompareBool( );
   [NonSerialized()]
   private uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_25 = new uScriptCon_CompareBool( );
   [NonSerialized()]
   private uScriptAct_SetBool logic_uScriptAct_SetBool_uScriptAct_SetBool_26 = new uScriptAct_SetBool( );
   /// <summary>
   /// Sent only when GetPlayerQuitGame reports that the player chose to quit.
   /// </summary>
   [NonSerialized()]
   private System.String logic_uScriptAct_SendCustomEvent_EventName_28 = (System.String) "playerQuit";
   [NonSerialized()]
   private uScriptCustomEvent.SendGroup logic_uScriptAct_SendCustomEvent_sendGroup_28 = (uScriptCustomEvent.SendGroup) 2;
   [NonSerialized()]
   private System.Boolean logic_uScriptAct_SendCustomEvent_Out_28 = (bool) true;
   [NonSerialized()]
   private uScriptAct_SendCustomEvent logic_uScriptAct_SendCustomEvent_uScriptAct_SendCustomEvent_28 = new uScriptAct_SendCustomEvent( );
   [NonSerialized()]
   private uScriptAct_SetBool logic_uScriptAct_SetBool_uScriptAct_SetBool_35 = new uScriptAct_SetBool( );
   [NonSerialized()]
   private uScriptCon_CompareBool logic_uScriptCon_CompareBool_uScriptCon_CompareBool_37 = new uScriptCon_CompareBool( );
   [NonSerialized()]
   private uScriptAct_OnInputEventFilter logic_uScriptAct_OnInputEventFilter_uScriptAct_OnInputEventFilter_38 = new uScriptAct_OnInputEventFilter( );
   
   /// <summary>
   /// The profile bool name passed to SetProfileBool on the lose path.
   /// </summary>
   [NonSerialized()]
   private System.String method_Detox_ScriptEditor_Plug_UnityEngine_GameObject_name_19 = (System.String) "played_wheelofstuff";
   
   /// <summary>
   /// A local cache for writing back through the shuffled_list setter. The list loops read the
   /// component directly through the getter instead.
   /// </summary>
   [NonSerialized()]
   private UnityEngine.GameObject[] property_shuffled_list_Detox_ScriptEditor_Parameter_shuffled_list_33 = new UnityEngine.GameObject[]{};
   #endregion
   
}
