/*
 * Drives one item object in the bag. AssignType enables the item's model from itemObjects, resets
 * the highlight and pops the item upward. Pickup switches between held (half scale, physics and
 * collider off, position stored) and released (a tween back to the stored position, after which
 * physics returns). Highlight tints the model's materials and mirrors the item into GameManager's
 * highlightedItem display. AnimateToGround settles the item just above the bag view.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;

public class ItemManager : SerializedMonoBehaviour
{
    [HideInInspector] public Rigidbody rigidBody;
    [HideInInspector] public GameObject activeItem;
    [HideInInspector] public ItemType activeType;
    [ShowInInspector] public Dictionary<ItemType, GameObject> itemObjects = new Dictionary<ItemType, GameObject>();
    [HideInInspector] public bool dropped = false;
    private bool pickedUp = false;
    private Vector3 positionBeforePickup;
    public void AssignType(ItemType type)
    {
        activeType = type;
        // The type must be a key in itemObjects, or the dictionary lookup throws.
        activeItem = itemObjects[type];
        activeItem.SetActive(true);
        Highlight(true);
        // rigidBody is cached here, so AssignType must run before Pickup.
        rigidBody = GetComponent<Rigidbody>();
        rigidBody.AddForce(Vector3.up, ForceMode.Impulse);
    }

    public void Pickup(bool pickup = true)
    {
        pickedUp = pickup;
        rigidBody.velocity = Vector3.zero;
        // Finishes running tweens so they don't fight the new ones.
        transform.DOComplete();
        if (!pickedUp)
        {
            dropped = false;
            transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.InQuad);
            // Physics and the collider come back only once the move ends, so gravity doesn't pull
            // against the tween.
            transform.DOMove(positionBeforePickup, 0.25f).SetEase(Ease.OutQuad)
                .OnComplete(() =>
                {
                    rigidBody.isKinematic = false;
                    rigidBody.useGravity = true;
                    GetComponent<BoxCollider>().enabled = true;
                }
                );
        } else
        {
            transform.DOScale(Vector3.one / 2f, 0.2f).SetEase(Ease.InQuad);
            positionBeforePickup = transform.position;
            rigidBody.isKinematic = true;
            rigidBody.useGravity = false;
            GetComponent<BoxCollider>().enabled = false;

            // Play a generic grab sound
            FMODUnity.RuntimeManager.PlayOneShot("event:/Grab", transform.position);
        }
    }

    public void Highlight(bool reset = false)
    {
        // White marks the highlighted item and grey marks a reset one.
        Color newColor = new Color(1, 1, 1, 1);
        if (reset)
        {
            newColor = new Color(0.5f, 0.5f, 0.5f, 1);
            // Clears the shared preview only if it shows something.
            if (GameManager.Instance.highlightedItem.activeItem != null)
            {
                GameManager.Instance.highlightedItemName.text = string.Empty;
                GameManager.Instance.highlightedItem.activeItem.SetActive(false);
                GameManager.Instance.highlightedItem.activeItem = null;
            }
        }
        else
        {
            GameManager.Instance.highlightedItemName.text = activeType.ToString().ToUpper() + "!";
            GameManager.Instance.highlightedItem.activeItem = GameManager.Instance.highlightedItem.itemObjects[activeType];
            GameManager.Instance.highlightedItem.activeItem.SetActive(true);   
        }
        foreach (Material mat in activeItem.GetComponent<MeshRenderer>().materials)
        {
            mat.color = newColor;
        }
    }

    public void AnimateToGround()
    {
        dropped = true;
        transform.DOScale(Vector3.one, 0.5f);
        // Drops with a bounce to 0.1 above the bag view's height.
        transform.DOMoveY(GameManager.Instance.bagView.transform.position.y + 0.1f, 0.5f).SetEase(Ease.OutBounce);
    }
}
