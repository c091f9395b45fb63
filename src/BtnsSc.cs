/*
 * Clicking this object, when Confrm1 is set, hides P1 and shows Targ1; CloseParent only hides P1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BtnsSc : MonoBehaviour  {

	
		public bool Confrm1;
		public GameObject P1;
		public GameObject Targ1;

    void OnMouseDown()
    {
        if (Confrm1)
        {
            P1.SetActive(false);
            Targ1.SetActive(true);
        }
    }
    public void CloseParent()
    {
        P1.SetActive(false);
    }
}
