/*
 * Shows one child of this object at a time and steps through the children with the arrow keys,
 * wrapping at both ends. Start sets which child is shown, and Update moves the selection from
 * there.
 */
using UnityEngine;

public class UsecaseSwitcher : MonoBehaviour
{
    Transform currentSelected;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // Hides every child except the first.
            transform.GetChild(i).gameObject.SetActive(i == 0);
        }
        currentSelected = transform.GetChild(0);
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            int siblingID = currentSelected.GetSiblingIndex();
            transform.GetChild(siblingID).gameObject.SetActive(false);
            siblingID += 1;
            // The modulo wraps past the last child: with 3 children, index 2 becomes 3 % 3 = 0.
            currentSelected = transform.GetChild(siblingID % transform.childCount);
            currentSelected.gameObject.SetActive(true);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            int siblingID = currentSelected.GetSiblingIndex();
            transform.GetChild(siblingID).gameObject.SetActive(false);
            siblingID -= 1;
            // Stepping left from the first child wraps to the last one.
            if (siblingID < 0)
            {
                siblingID = transform.childCount - 1;
            }
            currentSelected = transform.GetChild(siblingID);
            currentSelected.gameObject.SetActive(true);
        }
    }

}
