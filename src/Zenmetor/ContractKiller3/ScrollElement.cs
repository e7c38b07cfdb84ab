/*
 * One indicator in a strip; SetSelection shows exactly one of its two state objects.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

public class ScrollElement : MonoBehaviour {

    public GameObject Selected;
    public GameObject Unselected;

    public void SetSelection(bool selected) {
        Selected.SetActive(selected);
        Unselected.SetActive(!selected);
    }
}

}
