using UnityEngine;

public class ShopManager : MonoBehaviour
{
    // Covers the shop while a purchase or a reward ad runs.
    [SerializeField] private GameObject obj_dimmed;

    private MainManager main_manager;

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
        PurchaseDimmed(false);
    }

    public void PurchaseDimmed(bool dimmed)
    {
        obj_dimmed.SetActive(dimmed);
    }
}
