/*
 * Keeps an advert object shown or hidden and writes a parameter into its label. When useCross is
 * set, the label gets an "x" in front, so "3" becomes "x3". Activate shows the object and calls
 * SetDataImpl to rebuild the text.
 */
using UnityEngine;

public class FreeAdvertiseButton : MonoBehaviour
{
    public GameObject advertiseObject;
    public LabelLocalization label;

    private string _parameter = string.Empty;
    private bool _cachedUseCross = true;

    public void Start()
    {
        SetDataImpl();
    }

    public void Deactivate()
    {
        if (advertiseObject.activeSelf)
        {
            advertiseObject.SetActive(false);
        }
    }

    public void Activate(bool active, string parameter, bool useCross)
    {
        if (!active)
        {
            Deactivate();
            return;
        }

        if (!advertiseObject.activeSelf)
        {
            advertiseObject.SetActive(true);
        }

        // The label is rebuilt, and useCross is stored, only when the parameter differs from the
        // cached one. A repeat call with the same parameter but a different useCross leaves the
        // text unchanged.
        if (!parameter.Equals(_parameter))
        {
            _parameter = parameter;
            _cachedUseCross = useCross;

            SetDataImpl();
        }
    }

    private void SetDataImpl()
    {
        if (_cachedUseCross)
        {
            label.nonLocalizedText = "x" + _parameter;
        }
        else
        {
            label.nonLocalizedText = _parameter;
        }
    }  
}
