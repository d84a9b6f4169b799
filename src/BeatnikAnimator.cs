/*
 * Drives a Beatnik character's Animator by picking one random state name from inspector-set string
 * arrays and then either jumping straight to it (Play) or blending to it (CrossFade). Idle pools
 * are keyed by the brain's personality string, and evolution pools are keyed by body part. Awake
 * must build those lookup dictionaries with Cache before any lookup runs. Every LateUpdate reads
 * bones posed by the animation and turns them into shader pupil offsets and into eye and mouth
 * expression indices that it passes to the builder. It also applies a speed buff from timer
 * events, spawns a dirt puff that zeroes cleanliness, and creates and owns its particle and
 * hungry-indicator objects.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BeatnikAnimator : MonoBehaviour
{
  /// <summary>
  /// One inspector entry holding the animation state names for a single personality, split by idle
  /// level and interrupt kind. An empty medium or medium-and-higher-interrupt list is allowed,
  /// because the set's getters then fall back to the high list or the basic interrupt list.
  /// </summary>
  [Serializable()]
  public class PersonalityAnimPool
  {
    /// <summary>
    /// Key used by PersonalityAnimPoolSet.Cache. If two pools share a personality, the later pool
    /// in the array replaces the earlier one in every mapping.
    /// </summary>
    [BeatnikPersonalities]
    public string personality;
    public string[] lowAnims;
    public string[] mediumAnims;
    public string[] highAnims;
    public string[] interruptAnims;
    public string[] mediumAndHigherInterruptAnims;
  }

  /// <summary>
  /// Serialized pool list plus five dictionaries that Cache rebuilds from it. The getters call
  /// TryGetValue on these dictionaries, so Cache has to run first; Awake does this.
  /// </summary>
  [Serializable()]
  public class PersonalityAnimPoolSet
  {
    public BeatnikAnimator.PersonalityAnimPool[] pools;

    public Dictionary<string, string[]> lowMapping;
    public Dictionary<string, string[]> mediumMapping;
    public Dictionary<string, string[]> highMapping;
    public Dictionary<string, string[]> interruptMapping;
    public Dictionary<string, string[]> mediumAndHigherInterruptMapping;

    /// <summary>
    /// Builds each mapping in its own pass over pools, keyed by personality. A null personality on
    /// any pool makes the Dictionary indexer throw ArgumentNullException, and that aborts the rest
    /// of the caching.
    /// </summary>
    public void Cache()
    {
      lowMapping = new Dictionary<string, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        lowMapping[pools[i].personality] = pools[i].lowAnims;
      }

      mediumMapping = new Dictionary<string, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        mediumMapping[pools[i].personality] = pools[i].mediumAnims;
      }

      highMapping = new Dictionary<string, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        highMapping[pools[i].personality] = pools[i].highAnims;
      }

      interruptMapping = new Dictionary<string, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        interruptMapping[pools[i].personality] = pools[i].interruptAnims;
      }

      mediumAndHigherInterruptMapping = new Dictionary<string, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        mediumAndHigherInterruptMapping[pools[i].personality] = pools[i].mediumAndHigherInterruptAnims;
      }
    }

    /// <summary>
    /// A null personality, or one with no pool, yields a new empty array, which Play and CrossFade
    /// treat as a no-op.
    /// </summary>
    public string[] GetIdleLowAnimsForPersonality(string personality)
    {
      string[] result;
      if(personality != null && lowMapping.TryGetValue(personality, out result))
      {
        return result;
      }
      else
      {
        return new string[0];
      }
    }

    /// <summary>
    /// Falls back to the high list only when the personality is known but its medium list is empty.
    /// For example, mediumAnims {} with highAnims {"a","b"} returns {"a","b"}. An unknown
    /// personality gets an empty array with no fallback.
    /// </summary>
    public string[] GetIdleMediumAnimsForPersonality(string personality)
    {
      string[] result;
      if(personality != null && mediumMapping.TryGetValue(personality, out result))
      {
        if(result.Length > 0)
          return result;
        else
          return GetIdleHighAnimsForPersonality(personality);
      }
      else
      {
        return new string[0];
      }
    }

    public string[] GetIdleHighAnimsForPersonality(string personality)
    {
      string[] result;
      if(personality != null && highMapping.TryGetValue(personality, out result))
      {
        return result;
      }
      else
      {
        return new string[0];
      }
    }

    public string[] GetInterruptAnimsForPersonality(string personality)
    {
      string[] result;
      if(personality != null && interruptMapping.TryGetValue(personality, out result))
      {
        return result;
      }
      else
      {
        return new string[0];
      }
    }

    /// <summary>
    /// Same fallback pattern as the medium idle: a known personality with an empty
    /// medium-and-higher list gets its basic interrupt list instead.
    /// </summary>
    public string[] GetMediumAndHigherInterruptAnimsForPersonality(string personality)
    {
      string[] result;
      if(personality != null && mediumAndHigherInterruptMapping.TryGetValue(personality, out result))
      {
        if(result.Length > 0)
          return result;
        else
          return GetInterruptAnimsForPersonality(personality);
      }
      else
      {
        return new string[0];
      }
    }
  }

  /// <summary>
  /// One list of animation names shared by every part listed with it.
  /// </summary>
  [Serializable()]
  public class BodyPartAnimPool
  {
    public BeatnikParts[] parts;
    public string[] anims;
  }

  [Serializable()]
  public class BodyPartAnimPoolSet
  {
    public BeatnikAnimator.BodyPartAnimPool[] pools;

    public Dictionary<BeatnikParts, string[]> mapping;

    /// <summary>
    /// A part that appears in no pool returns an empty array, so the evolution Play and XFade calls
    /// do nothing for it.
    /// </summary>
    public string[] GetAnimsForBeatnikPart(BeatnikParts part)
    {
      string[] result;

      if(mapping.TryGetValue(part, out result))
      {
        return result;
      }
      else
      {
        return new string[0];
      }
    }

    /// <summary>
    /// Flattens the pools so that each listed part points at its pool's anims array. A part listed
    /// in two pools ends up with the later pool's array.
    /// </summary>
    public void Cache()
    {
      mapping = new Dictionary<BeatnikParts, string[]>();
      for(int i = 0; i < pools.Length; i++)
      {
        for(int j = 0; j < pools[i].parts.Length; j++)
        {
          mapping[pools[i].parts[j]] = pools[i].anims;
        }
      }
    }
  }

  /// <summary>
  /// Countdown-timer name compared in the timer handlers, and also the key for reading the buff's
  /// stored value and remaining time.
  /// </summary>
  const string beatnikSpeedBuff = "beatnik_speed_food_buff";
  /// <summary>
  /// Event name that Instance_OnEvent reacts to.
  /// </summary>
  const string dirtyPuffEvent = "dirty_beatnik_puff";
  /// <summary>
  /// Resources path of the prefab instantiated for the dirt puff.
  /// </summary>
  const string dirtyPuffPath = "Prefabs/beatnik_dirty_puff";

  /// <summary>
  /// The only pool set keyed by personality. Each flat array below is a pool from which Play or
  /// CrossFade picks one name at random per call.
  /// </summary>
  public PersonalityAnimPoolSet idle;
  public string[] dance;
  public string[] walk;
  public string[] run;
  public string[] poke;
  public string[] boredPoke;
  public string[] pet;
  public string[] boredPet;
  public string[] boredom;
  public string[] superHappy;
  public string[] superHappyInterrupts;
  public string[] win;
  public string[] winAlt;
  public string[] lose;
  public string[] think;
  public string[] kitchenIdle;
  public string[] kitchenExcited;
  public string[] kitchenHorrified;
  public string[] kitchenReadyToEat;
  public string[] eatGoodFood;
  public string[] eatBadFood;
  public string[] sadNoFood;
  public string[] happyNoFood;
  public string[] willNotEat;
  public string[] inTheTub;
  public string[] cleaned;
  public string[] musicWalk;
  public string[] mining;
  public string[] miningFast;

  /// <summary>
  /// Evolution pools keyed by body part and filled by Cache in Awake.
  /// </summary>
  public BodyPartAnimPoolSet evolutionIdle;
  public BodyPartAnimPoolSet evolutionCelebrate;
  public string[] incrementalEvolution;

  public string[] sleeping;

  /// <summary>
  /// Its local x and y are read every LateUpdate and scaled into the eye shaders' pupil properties.
  /// </summary>
  public Transform eyeBone;
  public Renderer[] eyeMeshes;
  public Renderer mouthMesh;
  /// <summary>
  /// Its local position encodes the expression indices: x times -100 gives the eye index and y
  /// times 100 gives the mouth index, each rounded.
  /// </summary>
  public Transform expressionBone;
  public Transform stomachBone;
  public Transform headBone;
  public Transform mouthBone;
  /// <summary>
  /// Prefab template. The live copy, parented to stomachBone, is the private instance created by
  /// MakeParticles.
  /// </summary>
  public ParticleSystem tummyRumbles;
  private ParticleSystem tummyRumblesInstance;
  /// <summary>
  /// Prefab template whose live copy MakeParticles parents to the builder's transform.
  /// </summary>
  public ParticleSystem stinkyLines;
  private ParticleSystem stinkyLinesInstance;

  /// <summary>
  /// Prefab that IndicateHungry clones and parents to headBone, placing it at hungryLocation's
  /// world position.
  /// </summary>
  public GameObject hungryIndicator;
  public Transform hungryLocation;
  private GameObject hungryIndicatorInstance;

  /// <summary>
  /// Last expression indices sent to the builder. LateUpdate compares against them so it calls the
  /// builder only when an index changes.
  /// </summary>
  private int eyeExpressionId;
  private int mouthExpressionId;

  /// <summary>
  /// These int fields exist only to carry ScriptButton attributes, each naming a method of this
  /// class by string. Their values aren't read here, and a renamed method has to be renamed in the
  /// string too.
  /// </summary>
  [ScriptButton("Play Low Idle", "PlayLowIdle")]
  public int playIdleLow;
  [ScriptButton("Play Medium Idle", "PlayMediumIdle")]
  public int playIdleMedium;
  [ScriptButton("Play High Idle", "PlayHighIdle")]
  public int playIdleHigh;
  [ScriptButton("Play Idle Interrupt", "PlayIdleInterrupt")]
  public int playIdleInterrupt;
  [ScriptButton("Play Dance", "PlayDance")]
  public int playDance;
  [ScriptButton("Play Walk", "PlayWalk")]
  public int playWalk;
  [ScriptButton("Play Run", "PlayRun")]
  public int playRun;
  [ScriptButton("Play Poke", "PlayPoke")]
  public int playPoke;
  [ScriptButton("Play Bored Poke", "PlayBoredPoke")]
  public int playBoredPoke;
  [ScriptButton("Play Pet", "PlayPet")]
  public int playPet;
  [ScriptButton("Play Bored Pet", "PlayBoredPet")]
  public int playBoredPet;
  [ScriptButton("Play Boredom", "PlayBoredom")]
  public int playBoredom;
  [ScriptButton("Play Super Happy", "PlaySuperHappy")]
  public int playSuperHappy;
  [ScriptButton("Play Super Happy Interrupt", "PlaySuperHappyInterrupt")]
  public int playSuperHappyInterrupt;
  [ScriptButton("Play Win", "PlayWin")]
  public int playWin;
  [ScriptButton("Play Win", "PlayWin")]
  public int playWinAlt;
  [ScriptButton("Play Lose", "PlayLose")]
  public int playLose;
  [ScriptButton("Play Think", "PlayThink")]
  public int playThink;
  [ScriptButton("Play Kitchen Idle", "PlayKitchenIdle")]
  public int playKitchenIdle;
  [ScriptButton("Play Kitchen Excited", "PlayKitchenExcited")]
  public int playKitchenExcited;
  [ScriptButton("Play Kitchen Horrified", "PlayKitchenHorrified")]
  public int playKitchenHorrified;
  [ScriptButton("Play Eat Good Food", "PlayEatGoodFood")]
  public int playEatGoodFood;
  [ScriptButton("Play Eat Bad Food", "PlayEatBadFood")]
  public int playEatBadFood;
  [ScriptButton("Play Sad No Food", "PlaySadNoFood")]
  public int playSadNoFood;
  [ScriptButton("Play Happy No Food", "PlayHappyNoFood")]
  public int playHappyNoFood;
  [ScriptButton("Play Will Not Eat", "PlayWillNotEat")]
  public int playWillNotEat;
  [ScriptButton("Play In The Tub", "PlayInTheTub")]
  public int playInTheTub;
  [ScriptButton("Play Cleaned", "PlayCleaned")]
  public int playCleaned;
  [ScriptButton("Play Music Walk", "PlayMusicWalk")]
  public int playMusicWalk;
  [ScriptButton("Play Ready To Eat", "PlayReadyToEat")]
  public int playReadyToEat;
  [ScriptButton("Play Sleeping", "PlaySleeping")]
  public int playSleeping;
  [ScriptButton("Play Mining", "PlayMining")]
  public int playMining;
  [ScriptButton("Play Mining Fast", "PlayMiningFast")]
  public int playMiningFast;

  /// <summary>
  /// Same pattern for the cross-fade variants, which blend over crossFadeTime instead of cutting.
  /// </summary>
  [ScriptButton("XFade Low Idle", "XFadeLowIdle")]
  public int xfadeLowIdle;
  [ScriptButton("XFade Medium Idle", "XFadeMediumIdle")]
  public int xfadeMediumIdle;
  [ScriptButton("XFade High Idle", "XFadeHighIdle")]
  public int xfadeHighIdle;
  [ScriptButton("XFade Idle Interrupt", "XfadeIdleInterrupt")]
  public int xFadeIdleInterrupt;
  [ScriptButton("XFade Dance", "XFadeDance")]
  public int xfadeDance;
  [ScriptButton("XFade Walk", "XFadeWalk")]
  public int xfadeWalk;
  [ScriptButton("XFade Run", "XFadeRun")]
  public int xfadeRun;
  [ScriptButton("XFade Poke", "XFadePoke")]
  public int xfadePoke;
  [ScriptButton("XFade Bored Poke", "XFadeBoredPoke")]
  public int xfadeBoredPoke;
  [ScriptButton("XFade Pet", "XFadePet")]
  public int xfadePet;
  [ScriptButton("XFade Bored Pet", "XFadeBoredPet")]
  public int xfadeBoredPet;
  [ScriptButton("XFade Boredom", "XFadeBoredom")]
  public int xfadeBoredom;
  [ScriptButton("XFade SuperHappy", "XFadeSuperHappy")]
  public int xfadSuperHappy;
  [ScriptButton("XFade SuperHappyInterrupt", "XFadeSuperHappyInterrupt")]
  public int xfadSuperHappyInterrupt;
  [ScriptButton("XFade Win", "XFadeWin")]
  public int xfadeWin;
  [ScriptButton("XFade WinAlt", "XFadeWinAlt")]
  public int xfadeWinAlt;
  [ScriptButton("XFade Lose", "XFadeLose")]
  public int xfadeLose;
  [ScriptButton("XFade Think", "XFadeThink")]
  public int xfadeThink;
  [ScriptButton("XFade Kitchen Idle", "XFadeKitchenIdle")]
  public int xfadeKitchenIdle;
  [ScriptButton("XFade Kitchen Excited", "XFadeKitchenExcited")]
  public int xfadeKitchenExcited;
  [ScriptButton("XFade Kitchen Horrified", "XFadeKitchenHorrified")]
  public int xfadeKitchenHorrified;
  [ScriptButton("XFade Eat Good Food", "XFadeEatGoodFood")]
  public int xfadeEatGoodFood;
  [ScriptButton("XFade Eat Bad Food", "XFadeEatBadFood")]
  public int xfadeEatBadFood;
  [ScriptButton("XFade Sad No Food", "XFadeSadNoFood")]
  public int xfadeSadNoFood;
  [ScriptButton("XFade Happy No Food", "XFadeHappyNoFood")]
  public int xfadeHappyNoFood;
  [ScriptButton("XFade Will Not Eat", "XFadeWillNotEat")]
  public int xfadeWillNotEat;
  [ScriptButton("XFade In The Tub", "XFadeInTheTub")]
  public int xfadeInTheTub;
  [ScriptButton("XFade Cleaned", "XFadeCleaned")]
  public int xfadeCleaned;
  [ScriptButton("XFade Music Walk", "XFadeMusicWalk")]
  public int xfadeMusicWalk;
  [ScriptButton("XFade Ready To Eat", "XFadeReadyToEat")]
  public int xfadeReadyToEat;
  [ScriptButton("XFade Sleeping", "XFadeSleeping")]
  public int xfadeSleeping;
  [ScriptButton("XFade Mining", "XFadeMining")]
  public int xfadeMining;
  [ScriptButton("XFade Mining Fast", "XFadeMiningFast")]
  public int xfadeMiningFast;

  /// <summary>
  /// In seconds. CrossFade divides it by the current state's length, because Animator.CrossFade
  /// expects a normalized duration. For example, 0.25 on a 2-second state becomes 0.125.
  /// </summary>
  public float crossFadeTime = 0.25f;

  /// <summary>
  /// Resolved in Awake, which adds an Animator if none exists.
  /// </summary>
  Animator animator;
  BeatnikBuilder builder;
  BeatnikBrain brain;

  /// <summary>
  /// Reset to 0 by every Play and CrossFade and incremented in Update. IsAnimationComplete requires
  /// it to exceed 1, because state info read right after Animator.Play can still describe the
  /// previous state.
  /// </summary>
  int framesSinceLastPlay;

  public void PlayLowIdle(string propPath = null)
  {
    Play(idle.GetIdleLowAnimsForPersonality(GetPersonality()));
  }

  public void PlayMediumIdle(string propPath = null)
  {
    Play(idle.GetIdleMediumAnimsForPersonality(GetPersonality()));
  }

  public void PlayHighIdle(string propPath = null)
  {
    Play(idle.GetIdleHighAnimsForPersonality(GetPersonality()));
  }

  /// <summary>
  /// Picks the list by the brain's excitement level. Low excitement uses the basic interrupt list;
  /// otherwise it uses the medium-and-higher list, which itself falls back to the basic list when
  /// empty.
  /// </summary>
  public void PlayIdleInterrupt(string propPath = null)
  {
    if(brain.IsLowExcited())
    {
      Play(idle.GetInterruptAnimsForPersonality(GetPersonality()));
    }
    else
    {
      Play(idle.GetMediumAndHigherInterruptAnimsForPersonality(GetPersonality()));
    }
  }

  public void PlayDance(string propPath = null)
  {
    Play(dance);
  }

  /// <summary>
  /// With useBaseOnly, walk[0] plays directly with no random pick, so walk must hold at least one
  /// entry or the index throws.
  /// </summary>
  public void PlayWalk(string propPath = null, bool useBaseOnly = false)
  {
    if(useBaseOnly)
    {
      Play(walk[0]);
    }
    else
    {
      Play(walk);
    }
  }

  /// <summary>
  /// Same base-only rule as PlayWalk, applied to run[0].
  /// </summary>
  public void PlayRun(string propPath = null, bool useBaseOnly = false)
  {
    if(useBaseOnly)
    {
      Play(run[0]);
    }
    else
    {
      Play(run);
    }
  }

  public void PlayPoke(string propPath = null)
  {
    Play(poke);
  }

  public void PlayBoredPoke(string propPath = null)
  {
    Play(boredPoke);
  }

  public void PlayPet(string propPath = null)
  {
    Play(pet);
  }

  public void PlayBoredPet(string propPath = null)
  {
    Play(boredPet);
  }

  public void PlayBoredom(string propPath = null)
  {
    Play(boredom);
  }

  public void PlaySuperHappy(string propPath = null)
  {
    Play(superHappy);
  }

  public void PlaySuperHappyInterrupt(string propPath = null)
  {
    Play(superHappyInterrupts);
  }

  public void PlayWin(string propPath = null)
  {
    Play(win);
  }

  public void PlayWinAlt(string propPath = null)
  {
    Play(winAlt);
  }

  public void PlayLose(string propPath = null)
  {
    Play(lose);
  }

  public void PlayThink(string propPath = null)
  {
    Play(think);
  }

  public void PlayKitchenIdle(string propPath = null)
  {
    Play(kitchenIdle);
  }

  public void PlayKitchenExcited(string propPath = null)
  {
    Play(kitchenExcited);
  }

  public void PlayKitchenHorrified(string propPath = null)
  {
    Play(kitchenHorrified);
  }

  public void PlayEatGoodFood(string propPath = null)
  {
    Play(eatGoodFood);
  }

  public void PlayEatBadFood(string propPath = null)
  {
    Play(eatBadFood);
  }

  public void PlaySadNoFood(string propPath = null)
  {
    Play(sadNoFood);
  }

  public void PlayHappyNoFood(string propPath = null)
  {
    Play(happyNoFood);
  }

  public void PlayWillNotEat(string propPath = null)
  {
    Play(willNotEat);
  }

  public void PlayInTheTub(string propPath = null)
  {
    Play(inTheTub);
  }

  public void PlayCleaned(string propPath = null)
  {
    Play(cleaned);
  }

  public void PlayMusicWalk(string propPath = null)
  {
    Play(musicWalk);
  }

  /// <summary>
  /// Reads the kitchenReadyToEat array.
  /// </summary>
  public void PlayReadyToEat(string propPath = null)
  {
    Play(kitchenReadyToEat);
  }

  public void PlaySleeping(string propPath = null)
  {
    Play(sleeping);
  }

  public void PlayMining(string propPath = null)
  {
    Play(mining);
  }

  public void PlayMiningFast(string propPath = null)
  {
    Play(miningFast);
  }

  /// <summary>
  /// Looks up the part in the cached evolution pools. A part with no pool plays nothing.
  /// </summary>
  public void PlayEvolutionIdle(BeatnikParts part)
  {
    Play(evolutionIdle.GetAnimsForBeatnikPart(part));
  }

  public void PlayEvolutionCelebrate(BeatnikParts part)
  {
    Play(evolutionCelebrate.GetAnimsForBeatnikPart(part));
  }

  public void PlayIncrementalEvolution()
  {
    Play(incrementalEvolution);
  }

  public void XFadeLowIdle(string propPath = null)
  {
    CrossFade(idle.GetIdleLowAnimsForPersonality(GetPersonality()), crossFadeTime);
  }

  public void XFadeMediumIdle(string propPath = null)
  {
    CrossFade(idle.GetIdleMediumAnimsForPersonality(GetPersonality()), crossFadeTime);
  }

  public void XFadeHighIdle(string propPath = null)
  {
    CrossFade(idle.GetIdleHighAnimsForPersonality(GetPersonality()), crossFadeTime);
  }

  /// <summary>
  /// Always uses the basic interrupt list, whereas PlayIdleInterrupt first checks the brain's
  /// excitement level.
  /// </summary>
  public void XfadeIdleInterrupt(string propPath = null)
  {
    CrossFade(idle.GetInterruptAnimsForPersonality(GetPersonality()), crossFadeTime);
  }

  public void XFadeDance(string propPath = null)
  {
    CrossFade(dance, crossFadeTime);
  }

  /// <summary>
  /// useBaseOnly cross-fades to walk[0] with no random choice, so walk must be non-empty.
  /// </summary>
  public void XFadeWalk(string propPath = null, bool useBaseOnly = false)
  {
    if(useBaseOnly)
    {
      CrossFade(walk[0], crossFadeTime);
    }
    else
    {
      CrossFade(walk, crossFadeTime);
    }
  }

  /// <summary>
  /// Base-only cross-fade needs run to have at least one entry.
  /// </summary>
  public void XFadeRun(string propPath = null, bool useBaseOnly = false)
  {
    if(useBaseOnly)
    {
      CrossFade(run[0], crossFadeTime);
    }
    else
    {
      CrossFade(run, crossFadeTime);
    }
  }

  public void XFadePoke(string propPath = null)
  {
    CrossFade(poke, crossFadeTime);
  }

  public void XFadeBoredPoke(string propPath = null)
  {
    CrossFade(boredPoke, crossFadeTime);
  }

  public void XFadePet(string propPath = null)
  {
    CrossFade(pet, crossFadeTime);
  }

  public void XFadeBoredPet(string propPath = null)
  {
    CrossFade(boredPet, crossFadeTime);
  }

  public void XFadeBoredom(string propPath = null)
  {
    CrossFade(boredom, crossFadeTime);
  }

  public void XFadeSuperHappy(string propPath = null)
  {
    CrossFade(superHappy, crossFadeTime);
  }

  public void XFadeSuperHappyInterrupt(string propPath = null)
  {
    CrossFade(superHappyInterrupts, crossFadeTime);
  }

  public void XFadeWin(string propPath = null)
  {
    CrossFade(win, crossFadeTime);
  }

  public void XFadeWinAlt(string propPath = null)
  {
    CrossFade(winAlt, crossFadeTime);
  }

  public void XFadeLose(string propPath = null)
  {
    CrossFade(lose, crossFadeTime);
  }

  public void XFadeThink(string propPath = null)
  {
    CrossFade(think, crossFadeTime);
  }

  public void XFadeKitchenIdle(string propPath = null)
  {
    CrossFade(kitchenIdle, crossFadeTime);
  }

  public void XFadeKitchenExcited(string propPath = null)
  {
    CrossFade(kitchenExcited, crossFadeTime);
  }

  public void XFadeKitchenHorrified(string propPath = null)
  {
    CrossFade(kitchenHorrified, crossFadeTime);
  }

  public void XFadeEatGoodFood(string propPath = null)
  {
    CrossFade(eatGoodFood, crossFadeTime);
  }

  public void XFadeEatBadFood(string propPath = null)
  {
    CrossFade(eatBadFood, crossFadeTime);
  }

  public void XFadeSadNoFood(string propPath = null)
  {
    CrossFade(sadNoFood, crossFadeTime);
  }

  public void XFadeHappyNoFood(string propPath = null)
  {
    CrossFade(happyNoFood, crossFadeTime);
  }

  public void XFadeWillNotEat(string propPath = null)
  {
    CrossFade(willNotEat, crossFadeTime);
  }

  public void XFadeInTheTub(string propPath = null)
  {
    CrossFade(inTheTub, crossFadeTime);
  }

  public void XFadeCleaned(string propPath = null)
  {
    CrossFade(cleaned, crossFadeTime);
  }

  public void XFadeMusicWalk(string propPath = null)
  {
    CrossFade(musicWalk, crossFadeTime);
  }

  public void XFadeReadyToEat(string propPath = null)
  {
    CrossFade(kitchenReadyToEat, crossFadeTime);
  }

  public void XFadeSleeping(string propPath = null)
  {
    CrossFade(sleeping, crossFadeTime);
  }

  public void XFadeMining(string propPath = null)
  {
    CrossFade(mining, crossFadeTime);
  }

  public void XFadeMiningFast(string propPath = null)
  {
    CrossFade(miningFast, crossFadeTime);
  }

  public void XFadeEvolutionIdle(BeatnikParts part)
  {
    CrossFade(evolutionIdle.GetAnimsForBeatnikPart(part), crossFadeTime);
  }

  public void XFadeEvolutionCelebrate(BeatnikParts part)
  {
    CrossFade(evolutionCelebrate.GetAnimsForBeatnikPart(part), crossFadeTime);
  }

  public void XFadeIncrementalEvolution()
  {
    CrossFade(incrementalEvolution, crossFadeTime);
  }

  /// <summary>
  /// Order matters: the Beatnik component supplies the builder and brain, and the three Cache calls
  /// must finish before any Play or XFade lookup reads the dictionaries. GetPersonality calls this
  /// again when brain is null, which re-fetches everything and rebuilds the caches.
  /// </summary>
  void Awake()
  {
    // Look for On-board Animator
    animator = Utl.GetOrAddComponent<Animator>(gameObject);
    builder = GetComponent<Beatnik>().GetBuilder();
    brain = GetComponent<Beatnik>().GetBrain();

    idle.Cache();
    evolutionCelebrate.Cache();
    evolutionIdle.Cache();
  }

  /// <summary>
  /// Runs for every beatnik. It hooks builder rebuilds, makes the particles unless StartRumbling or
  /// StartStinking already did, and follows current-beatnik changes. Only the player beatnik
  /// continues past the early return.
  /// </summary>
  void Start()
  {
    if(builder)
    {
      builder.OnRebuild += builder_OnRebuild;
    }

    if(tummyRumblesInstance == null)
    {
      MakeParticles();
    }

    if(BeatnikMgr.Instance)
    {
      BeatnikMgr.Instance.OnCurrentBeatnikChanged += Instance_OnCurrentBeatnikChanged;
    }

    if(GetComponent<Beatnik>().IsPlayerBeatnik() == false)
    {
      // What remains after this is player-specific behavior

      return;
    }

    // Applies a buff that still has time left when this object starts. It uses the stored buff
    // value, defaulting to 1, as the animator speed and flags the controller as hyper, just as the
    // timer-started handler does.
    if(SaveData.Instance && SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(beatnikSpeedBuff) > 0)
    {
      animator.speed =
        SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(beatnikSpeedBuff, 1f);
      GetComponent<BeatnikAnimationController>().isHyper = true;
    }

    // Subscribes the player beatnik to timers and events. Later changes of current beatnik add or
    // remove these same handlers through Instance_OnCurrentBeatnikChanged.
    RegisterListeners();
  }

  /// <summary>
  /// Removes the timer, event and current-beatnik subscriptions. Removing a C# event handler that
  /// was never added leaves the event unchanged, so this works for beatniks that never registered.
  /// </summary>
  void OnDestroy()
  {
    DeregisterListeners();

    if(BeatnikMgr.Instance)
    {
      BeatnikMgr.Instance.OnCurrentBeatnikChanged -= Instance_OnCurrentBeatnikChanged;
    }
  }

  /// <summary>
  /// Each call adds the three handlers to TimeMgr and EventMgr when those managers exist.
  /// </summary>
  void RegisterListeners()
  {
    if(TimeMgr.Instance)
    {
      TimeMgr.Instance.OnCountdownTimerStarted += Instance_OnCountdownTimerStarted;
      TimeMgr.Instance.OnCountdownTimerComplete += Instance_OnCountdownTimerComplete;
    }

    if(EventMgr.Instance)
    {
      EventMgr.Instance.OnEvent += Instance_OnEvent;
    }
  }

  void DeregisterListeners()
  {
    if(TimeMgr.Instance)
    {
      TimeMgr.Instance.OnCountdownTimerStarted -= Instance_OnCountdownTimerStarted;
      TimeMgr.Instance.OnCountdownTimerComplete -= Instance_OnCountdownTimerComplete;
    }

    if(EventMgr.Instance)
    {
      EventMgr.Instance.OnEvent -= Instance_OnEvent;
    }
  }

  #region event handlers
  /// <summary>
  /// Registers the handlers when this beatnik becomes current and removes them otherwise, so that
  /// buff timers and puff events reach the current beatnik.
  /// </summary>
  void Instance_OnCurrentBeatnikChanged(object sender, BeatnikMgr.BeatnikArgs beatnikArgs)
  {
    if(beatnikArgs.beatnik == GetComponent<Beatnik>())
    {
      RegisterListeners();
    }
    else
    {
      DeregisterListeners();
    }
  }

  /// <summary>
  /// Loads the puff prefab from Resources and parents it to boneCogDFM at local (0, 0, 0.1). It
  /// then starts the coroutine that zeroes cleanliness after a short delay.
  /// </summary>
  void Instance_OnEvent (string name)
  {
    if(name == dirtyPuffEvent)
    {
      GameObject newPuff = GameObject.Instantiate(Resources.Load(dirtyPuffPath)) as GameObject;
      newPuff.transform.parent = GetComponent<Beatnik>().boneCogDFM;
      Vector3 newPosition = Vector3.zero;
      newPosition.z = 0.1f;
      newPuff.transform.localPosition = newPosition;

      StartCoroutine(WaitThenDirty());
    }
  }

  IEnumerator WaitThenDirty()
  {
    yield return new WaitForSeconds(0.1f); // Wait for the particles to release
    // Sets cleanliness to 0 whatever its previous value was.
    brain.SetCleanliness(0);
  }

  /// <summary>
  /// Ignores any timer but the speed buff. For that timer it reads the buff value, defaulting to 1,
  /// from SaveData as the animator speed and sets the controller's hyper flag.
  /// </summary>
  void Instance_OnCountdownTimerStarted(object o, string timer)
  {
    if(timer == beatnikSpeedBuff)
    {
      animator.speed =
        SaveData.Instance.GetPrivateData().GetLocalData().GetBuffVal(beatnikSpeedBuff, 1f);
      GetComponent<BeatnikAnimationController>().isHyper = true;
    }
  }

  /// <summary>
  /// Restores normal animator speed and clears the hyper flag when the speed-buff timer ends.
  /// </summary>
  void Instance_OnCountdownTimerComplete(object o, string timer)
  {
    if(timer == beatnikSpeedBuff)
    {
      animator.speed = 1;
      GetComponent<BeatnikAnimationController>().isHyper = false;
    }
  }

  /// <summary>
  /// Re-derives both indices from the expression bone and pushes them to the builder without the
  /// transition check used in LateUpdate. For example, a local x of -0.03 rounds to eye index 3 and
  /// a y of 0.05 gives mouth index 5. Both must be valid indices into
  /// BeatnikDataMgr.Instance.expressions.
  /// </summary>
  void builder_OnRebuild(object sender, System.EventArgs e)
  {
    // Update our idea of what expression is actually being used.
    int eye = Mathf.RoundToInt(-100f*expressionBone.localPosition.x);
    eyeExpressionId = eye;    
    builder.SetEyeExpression(BeatnikDataMgr.Instance.expressions[eyeExpressionId]);
    int mouth = Mathf.RoundToInt(100f*expressionBone.localPosition.y);
    mouthExpressionId = mouth;
    builder.SetMouthExpression(BeatnikDataMgr.Instance.expressions[mouthExpressionId]);
  }

  #endregion

  /// <summary>
  /// Returns silently when no Animator exists or the array is empty. Otherwise it picks one name
  /// with Utl.PickOne and plays it on layer 0 from normalized time 0, so a state that is already
  /// playing restarts from its beginning.
  /// </summary>
  public void Play(string[] anims)
  {
    if(!animator)
    {
      return;
    }
    if(anims.Length == 0)
    {
      return;
    }
    string chosenAnim = Utl.PickOne(anims);
    animator.Play(chosenAnim, 0, 0);
    framesSinceLastPlay = 0;
  }

  /// <summary>
  /// Plays the given name as is on layer 0 from the start, with no empty-array check and no random
  /// choice.
  /// </summary>
  public void Play(string anim)
  {
    if(!animator)
    {
      return;
    }
    animator.Play(anim, 0, 0);
    framesSinceLastPlay = 0;
  }

  /// <summary>
  /// Converts seconds into the normalized transition length that Animator.CrossFade takes on layer
  /// 0. For example, 0.25 s against a 0.5 s current state gives 0.5. A zero or negative length
  /// gives 0, which switches instantly and avoids dividing by zero. An empty array returns before
  /// the animator is touched.
  /// </summary>
  public void CrossFade(string[] anims, float duration)
  {
    if(anims.Length == 0)
    {
      return;
    }
    float normLength;
    if(animator.GetCurrentAnimatorStateInfo(0).length <= 0)
    {
      normLength = 0f;
    }
    else
    {
      normLength = duration/animator.GetCurrentAnimatorStateInfo(0).length;
    }
    string chosenAnim = Utl.PickOne(anims);
    animator.CrossFade(chosenAnim, normLength, 0);
    framesSinceLastPlay = 0;
  }

  /// <summary>
  /// Same normalization as the array overload, for a single fixed name.
  /// </summary>
  public void CrossFade(string anim, float duration)
  {
    float normLength;
    if(animator.GetCurrentAnimatorStateInfo(0).length <= 0)
    {
      normLength = 0f;
    }
    else
    {
      normLength = duration/animator.GetCurrentAnimatorStateInfo(0).length;
    }
    animator.CrossFade(anim, normLength, 0);
    framesSinceLastPlay = 0;
  }

  /// <summary>
  /// Advances the counter that IsAnimationComplete checks against the last Play or CrossFade.
  /// </summary>
  void Update()
  {
    framesSinceLastPlay++;
  }

  /// <summary>
  /// Runs after animation has posed the bones, so the values read here match this frame's pose.
  /// Pupil x is negated and both axes are scaled by 10; for example, a local x of 0.02 gives a
  /// _pupil_x of -0.2. Renderer.material gives each renderer its own material instance.
  /// </summary>
  void LateUpdate()
  {
    // Calculate pupil position and update eye meshes.
    float eyeX = -eyeBone.localPosition.x * 10f;
    float eyeY = eyeBone.localPosition.y * 10f;
    for(int i = 0; i < eyeMeshes.Length; i++)
    {
      eyeMeshes[i].material.SetFloat("_pupil_x", eyeX);
      eyeMeshes[i].material.SetFloat("_pupil_y", eyeY);
    }
    // Calculate expression based on the eyebrow bone position.
    int newEyeExpressionId = Mathf.RoundToInt(-100f*expressionBone.localPosition.x);
    // Only changes when the index differs and layer 0 isn't blending. Mid-crossfade, the bone
    // passes through in-between positions, so going from -0.02 to -0.05 would otherwise push
    // indices 3 and 4 on the way to 5.
    if(newEyeExpressionId != eyeExpressionId && !animator.IsInTransition(0))
    {
      eyeExpressionId = newEyeExpressionId;
      builder.SetEyeExpression(BeatnikDataMgr.Instance.expressions[eyeExpressionId]);
    }
    // ...And the mouth bone position.
    int mouth = Mathf.RoundToInt(100f*expressionBone.localPosition.y);
    // Same change-and-not-in-transition rule for the mouth index taken from the bone's y.
    if(mouth != mouthExpressionId && !animator.IsInTransition(0))
    {
      mouthExpressionId = mouth;
      builder.SetMouthExpression(BeatnikDataMgr.Instance.expressions[mouthExpressionId]);
    }
  }

  /// <summary>
  /// True only when the current layer-0 state has passed one full normalized cycle, no transition
  /// is running, and at least two Updates have passed since the last Play or CrossFade. The counter
  /// check keeps a just-replaced state's time from counting.
  /// </summary>
  public bool IsAnimationComplete()
  {
    if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f && !animator.IsInTransition(0) && framesSinceLastPlay > 1)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Returns false rather than throwing when no Animator is set.
  /// </summary>
  public bool IsInTransition()
  {
    return animator != null && animator.IsInTransition(0);
  }

  /// <summary>
  /// Each call instantiates both particle prefabs and replaces both instance references. Rumbles
  /// sit on the stomach bone at local (0, -0.1, -0.1). The stink lines sit 0.5 above the builder's
  /// transform, with x and z scale divided by 10 and y kept.
  /// </summary>
  void MakeParticles()
  {
    GameObject newGo = GameObject.Instantiate(tummyRumbles.gameObject) as GameObject;
    tummyRumblesInstance = newGo.GetComponent<ParticleSystem>();
    tummyRumblesInstance.transform.parent = stomachBone;
    tummyRumblesInstance.transform.localPosition = new Vector3(0, -0.1f, -0.1f);
    newGo = GameObject.Instantiate(stinkyLines.gameObject) as GameObject;
    stinkyLinesInstance = newGo.GetComponent<ParticleSystem>();
    stinkyLinesInstance.transform.parent = builder.transform;
    stinkyLinesInstance.transform.localPosition = new Vector3(0, 0.5f, 0);
    Vector3 size = stinkyLinesInstance.transform.localScale;
    stinkyLinesInstance.transform.localScale = new Vector3(size.x/10, size.y, size.z/10);
  }

  /// <summary>
  /// Creates the particles if they don't exist yet, then plays them. playOnAwake is set true so the
  /// system starts again if its object is re-enabled.
  /// </summary>
  public void StartRumbling()
  {
    if(tummyRumblesInstance == null)
    {
      MakeParticles();
    }
    tummyRumblesInstance.Play();
    tummyRumblesInstance.playOnAwake = true;
  }

  /// <summary>
  /// Expects the instance to exist, which Start or StartRumbling ensures. It also clears
  /// playOnAwake so re-enabling doesn't restart the effect.
  /// </summary>
  public void StopRumbling()
  {
    tummyRumblesInstance.Stop();
    tummyRumblesInstance.playOnAwake = false;
  }

  /// <summary>
  /// Same lazy creation and playOnAwake handling as StartRumbling, applied to the stink-line
  /// particles.
  /// </summary>
  public void StartStinking()
  {
    if(stinkyLinesInstance == null)
    {
      MakeParticles();
    }
    stinkyLinesInstance.Play();
    stinkyLinesInstance.playOnAwake = true;
  }

  public void StopStinking()
  {
    stinkyLinesInstance.Stop();
    stinkyLinesInstance.playOnAwake = false;
  }

  /// <summary>
  /// False destroys the current indicator and clears the reference. True clones the prefab, parents
  /// it to headBone at hungryLocation's world position, and resets its local scale to the prefab's
  /// own after parenting. Each true call creates a new instance.
  /// </summary>
  public void IndicateHungry(bool isHungry)
  {
    if(!isHungry)
    {
      Destroy(hungryIndicatorInstance);
      hungryIndicatorInstance = null;
      return;
    }

    hungryIndicatorInstance = GameObject.Instantiate(hungryIndicator) as GameObject;
    hungryIndicatorInstance.transform.parent = headBone;
    hungryIndicatorInstance.transform.position = hungryLocation.position;
    hungryIndicatorInstance.transform.localScale = hungryIndicator.transform.localScale;
  }

  /// <summary>
  /// Calling Awake again also re-fetches the animator and builder and rebuilds every cache before
  /// the brain supplies the personality key for the idle lookups.
  /// </summary>
  string GetPersonality()
  {
    // The brain reference can be lost after a script reload; fetch it again.
    if(brain == null)
      Awake();
    return brain.GetPersonality();
  }
}
