/*
 * Shows the gift button group only while LootBoxController reports at least one loot box, and
 * keeps the counter text in step.
 */
using UnityEngine;
using TMPro;

public class GiftButton : MonoBehaviour
{

    private float wiggleTime = 0f;
    private int wiggleCount = 0;

    private bool wiggleRight = false;

    private bool paused = false;
    private float lastRot;

    public GameObject buttonGroup;

    public TextMeshProUGUI numGiftsText;

    public bool shouldWiggle = false;

    // Use this for initialization
    void Start()
    {
        
    }

	// Update is called once per frame
	void Update ()
    {
        // Polled every frame, so the count follows whatever changes it without any notification.
        this.numGiftsText.text = LootBoxController.GetNumberLootBoxes().ToString();


        if (LootBoxController.GetNumberLootBoxes() > 0)
        {
            this.buttonGroup.SetActive(true);
        }
        else
        {
            this.buttonGroup.SetActive(false);
        }            
    }






}
