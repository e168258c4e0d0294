namespace com.obrivia.idre {
using System;

/// <summary>   
/// De los estados de la SE no lo usamos en este release:
/// - Hide groups
/// - Position
/// - Pagebreak
/// - Start destination DB (If saved)
/// - PrintOptions (SaveAs ?)
/// - NoDataFound
/// - Modified
/// - ModifiedChildStates ??
/// El estado EvalError, no sé lo que es
/// </summary>  
[Serializable]
public sealed class ADSEState
{
    internal int  ActualPosition;
    internal int  HideGroupLevel;

    /* constructors */

    public ADSEState()
    {
        // Defaults are position 1 and HideGroupLevel -1.
        this.ActualPosition = 1;
        this.HideGroupLevel = -1;
    }

    /* methods */

    public void CopyFrom(ADSEState Src)
    {
        // Copies every field, so any new field must be added here as well.
        ActualPosition = Src.ActualPosition;
        HideGroupLevel = Src.HideGroupLevel;
    }
}
}
