/*
 * Base sprite for one visual layer of a connection. CreateConnection stores the endpoints, colors
 * the sprite from the connection's type, places it at the start point and turns it toward the end,
 * then leaves it hidden. StartAnimation recolors and shows the renderer; StopAnimation and Reset
 * hide it.
 */
using UnityEngine;

public class ConnectionSprite : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Animator anim;
    public Renderer thisRenderer;

    protected Connection connection;
    protected Vector3 start;
    protected Vector3 end;
    protected float connectionLength;

    public void Awake()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (anim == null)
        {
            anim = GetComponent<Animator>();
        }

        if (thisRenderer == null)
        {
            thisRenderer = GetComponent<Renderer>();
        }
    }

    private void UpdateColor()
    {
        // Only the three non-ghost types set a color; the Ghost and Pullout types leave the
        // sprite's current color unchanged.
        switch (connection.connectionType)
        {
            case Connection.ConnectionType.Normal:
                spriteRenderer.color = ConnectionManager.normalGreen;
                break;
            case Connection.ConnectionType.Excitatory:
                spriteRenderer.color = Chip.activeGreen;
                break;
            case Connection.ConnectionType.Inhibitory:
                spriteRenderer.color = Chip.activeRed;
                break;
        }
    }

    public void CreateConnection(Connection conn, Vector3 start, Vector3 end)
    {
        this.connection = conn;
        this.start = start;
        this.end = end;
        UpdateColor();

        //use this as an emitter for bolt
        transform.position = start;
        transform.localRotation = Quaternion.identity;

        connectionLength = Vector3.Distance(start, end);

        //determine if quad should contain a 45 degree angle or be vertical
        {
            // The rotation is chosen only from 0, ±45 and ±90 degrees, with a 0.1-unit tolerance.
            // For example, from (0,0) to (2,2) gives 45 and from (0,0) to (0,-3) gives -90, while
            // ends to the left or at the same height keep the identity rotation.
            if (!FloatApproximatelyWithThreshold(start.y, end.y))
            {
                if (end.y > start.y)
                {
                    if (FloatApproximatelyWithThreshold(start.x, end.x))
                    {
                        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    }
                    else if(start.x < end.x)
                    {
                        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 45));
                    }
                }
                else if (end.y < start.y)
                {
                    if (FloatApproximatelyWithThreshold(start.x, end.x))
                    {
                        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));
                    }
                    else if(start.x < end.x)
                    {
                        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));
                    }
                }
            }
        }

        // A newly created sprite stays hidden until StartAnimation is called.
        StopAnimation();
    }

    private bool FloatApproximatelyWithThreshold(float a, float b, float threshold = 0.1f)
    {
        // True when the two values differ by less than threshold, so 1.0 and 1.05 count as equal
        // but 1.0 and 1.2 do not.
        return (Mathf.Abs(a - b) < threshold);
    }

    public void StartAnimation()
    {
        // Recolors first because the connection's type may have changed since the sprite was
        // created.
        UpdateColor();
        thisRenderer.enabled = true;
    }

    public void StopAnimation()
    {
        thisRenderer.enabled = false;
    }

    public void Reset()
    {
        thisRenderer.enabled = false;
    }
}
