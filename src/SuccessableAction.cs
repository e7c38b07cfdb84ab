using System;

/// <summary>
/// An action that ends with a success or a failure: either way it finishes, and a failure also
/// raises failed. A failing action may say why in error.
/// </summary>
public abstract class SuccessableAction : GameAction
{
    public event Action<SuccessableAction> failed;

    public string error;

    public bool success { get; protected set; }

    public override void Start()
    {
        success = false;
        error = null;
        base.Start();
    }

    protected void Success()
    {
        success = true;
        Finish();
    }

    protected void Fail()
    {
        success = false;
        if (failed != null)
        {
            failed(this);
        }
        Finish();
    }
}
