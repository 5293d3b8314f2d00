using System.Collections.Generic;

/// <summary>
/// Serializable so the nested pattern list can be edited in the Inspector, like PhaseList.
/// </summary>
[System.Serializable]
public class PatternList
{
    public List<Pattern> Pattern = new List<Pattern>();
}
