using UnityEngine;

public enum RECYCLE_STATE
{
    ABANDONED,
    // Handed out by BMPool and not yet given back.
    OCCUPIED
}

/// <summary>
/// Base of the pooled behaviours; BMPool sets State when it hands an item out or takes it back.
/// </summary>
public class BMRecycler : MonoBehaviour
{
    private RECYCLE_STATE state = RECYCLE_STATE.ABANDONED;

    public RECYCLE_STATE State
    {
        get { return state; }
        set { state = value; }
    }
}
