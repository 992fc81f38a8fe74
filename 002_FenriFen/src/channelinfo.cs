using System;

/// <summary>
/// One channel row of a .cinfo file: number, name, scale, offset and enabled.
/// </summary>
public class channelinfo
{
    private UInt16 number;
    private string name;
    private float scale;
    private float offset;
    private bool enabled;

    public channelinfo(UInt16 n, string nm, float s, float o, bool e)
    {
        number = n;
        name = nm;
        scale = s;
        offset = o;
        enabled = e;
    }
}
