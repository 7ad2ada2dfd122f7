using UnityEngine;

/// <summary>
/// A pop-up made of the sprites of this GameObject and its children, shown and hidden together.
/// It starts hidden; hidden sprites get no input.
/// </summary>
public class MessageBoxComponent : MonoBehaviour
{
    protected OTObject[] sprites;
    private bool showMessage;

    public bool ShowMessage
    {
        get
        {
            return this.showMessage;
        }
        set
        {
            if (value)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }
    }

    protected virtual void Awake()
    {
        this.sprites = GetComponentsInChildren<OTObject>();
        this.Hide();
    }

    protected virtual void Update()
    {
    }

    protected virtual void Show()
    {
        this.SetVisible(true);
    }

    protected virtual void Hide()
    {
        this.SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        foreach (OTObject sprite in this.sprites)
        {
            sprite.visible = visible;
        }
        this.showMessage = visible;
    }
}
