/*
 * Parses and orders version strings shaped "major.minor.sub:major.minor.sub", a primary group and
 * an optional secondary group split by a colon. Missing numbers become 0, so "2" equals
 * "2.0.0:0.0.0". The six numbers are compared in order from primary major to secondary sub. The
 * relational operators go through Compare, which accepts null on either side.
 */
using System;
using UnityEngine;

public class BeatniksVersion : IComparable, IComparable<BeatniksVersion>
{

    public BeatniksVersion(string version) {
        // Groups past the second and numbers past the third in a group are ignored; a non-numeric
        // part makes int.Parse throw.
        string[] primarySecondary = version.Split(':');
        string[][] versions = new string[primarySecondary.Length][];
        for (int i = 0; i < primarySecondary.Length; i++) {
            string[] spl = primarySecondary[i].Split('.');
            versions[i] = spl;
        }
        primaryMajor = GetSubArray(versions, 0, 0);
        primaryMinor = GetSubArray(versions, 0, 1);
        primarySub = GetSubArray(versions, 0, 2);

        secondaryMajor = GetSubArray(versions, 1, 0);
        secondaryMinor = GetSubArray(versions, 1, 1);
        secondarySub = GetSubArray(versions, 1, 2);
    }

    public static BeatniksVersion FromString(string version)
    {
        return new BeatniksVersion(version);
    }

    public int ToInt() { 
      // Numbers are joined as text, not weighted, and both sub numbers are left out: "1.2.3:4.5"
      // gives "1245", which parses to 1245.
      string toInt = primaryMajor.ToString() + primaryMinor.ToString() + secondaryMajor.ToString() + secondaryMinor.ToString();
      return Int32.Parse(toInt);
    }

    private int GetSubArray ( string[][] split, int i1, int i2 )
    {
        // Returns 0 when the group, or the position within it, is absent.
        if (i1 < split.Length && i2 < split[i1].Length) {
            return int.Parse (split [i1] [i2]);
        }
        return 0;
    }

    private int primaryMajor = 0;
    private int primaryMinor = 0;
    private int primarySub = 0;

    private int secondaryMajor = 0;
    private int secondaryMinor = 0;
    private int secondarySub = 0;

    public int CompareTo(object obj) { 
        // Any instance sorts after null.
        if (obj == null) {
            return 1;
        }
        
        BeatniksVersion spObj = obj as BeatniksVersion;
        if (spObj == null) {
            throw new ArgumentException("A BeatniksVersion object is required for comparison.", "obj");
        }
        
        return CompareTo(spObj);
    }

	public int CompareTo(BeatniksVersion other) {
        if (object.ReferenceEquals (other, null)) {
            return 1;
        }

		// The first field that differs decides the result; later fields only break ties.
		if (this.primaryMajor > other.primaryMajor) {
			return 1; 
		}
		if (this.primaryMajor < other.primaryMajor) {
			return -1; 
		}

		if (this.primaryMinor > other.primaryMinor) { 
			return 1; 
		}
		if (this.primaryMinor < other.primaryMinor) { 
			return -1; 
		}

		if (this.primarySub > other.primarySub) { 
			return 1; 
		}
		if (this.primarySub < other.primarySub) {
			return -1; 
		}

		if (this.secondaryMajor > other.secondaryMajor) { 
			return 1; 
		}
		if (this.secondaryMajor < other.secondaryMajor) { 
			return -1; 
		}

		if (this.secondaryMinor > other.secondaryMinor) { 
			return 1; 
		}
		if (this.secondaryMinor < other.secondaryMinor) { 
			return -1; 
		}

		if (this.secondarySub > other.secondarySub) { 
			return 1; 
		}
		if (this.secondarySub < other.secondarySub) { 
			return -1; 
		}
		return 0; 
	}


	public static int Compare(BeatniksVersion left, BeatniksVersion right) {
        // The same reference, including both null, is equal; a null left sorts first, while a null
        // right reaches CompareTo and gives 1.
        if (object.ReferenceEquals (left, right)) {
            return 0;
        }

        if (object.ReferenceEquals (left, null)) {
            return -1;
        }
        return left.CompareTo(right);
	}
	
	public static bool operator < (BeatniksVersion left, BeatniksVersion right) {
		return (Compare(left, right) < 0);
	}
	
	public static bool operator > (BeatniksVersion left, BeatniksVersion right) {
		return (Compare(left, right) > 0);
	}

	public static bool operator <= (BeatniksVersion left, BeatniksVersion right) {
		return (Compare(left, right) <= 0);
	}

	public static bool operator >= (BeatniksVersion left, BeatniksVersion right) {
		return (Compare(left, right) >= 0);
	}
}
