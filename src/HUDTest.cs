using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;

public sealed class HUDTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The HUD's awake and start steps are called by hand here, in this order, before the
        // inventory is requested.
        HUD hud = Singleton<HUD>.Instance;
        hud.OnAwake();
        hud.OnStart();
        hud.RequestShowInventory( this.gameObject );
    }
}
