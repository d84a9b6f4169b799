using System;

/// <summary>
/// The game's plain event signature. Events of this type are raised as (this, null) or (null, null).
/// </summary>
public delegate void DefaultHandler(object sender, EventArgs e);
