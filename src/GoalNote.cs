/*
 * Shows one goal note on a grid: a sprite chosen by note value, a status quad sized to the note's
 * width, and optional modifier display. SetSize stores the value and modifiers, picks the sprite
 * and rebuilds the quad, and IsOnGridPosition hit-tests against the stored slot and width.
 * SetGoalMet recolors the quad. When a wrong chip is reported, it starts a looping coroutine that
 * alternates the goal tint and red until the next SetGoalMet call stops it.
 */
using System.Collections;
using UnityEngine;

public class GoalNote : MonoBehaviour
{
    public Quad statusQuad;
    public SpriteRenderer spriteRenderer;

    //Sprites
    public Sprite sixteenthNoteSprite;
    public Sprite eightNoteSprite;
    public Sprite quarterNoteSprite;
    public Sprite halfNoteSprite;
    public Sprite wholeNoteSprite;

    public Modifiers modifiers;

    public int octaveModifier;
    public int stepModifier;

    public int val;
    public int width;

    Color goalColor = Color.green * 0.4f;

    public const float offset = 0.05f;

    public Transform myTransform;
    public GameObject myGameObject;

    /// <summary>
    /// Grid cell of the note's left end; while null, X and Y both read as 0.
    /// </summary>
    public Vector2? slot = null;

    public int X
    {
        get { return (slot != null) ? (int)slot.Value.x : 0; }
    }
    public int Y
    {
        get { return (slot != null) ? (int)slot.Value.y : 0; }
    }

    private Vector3[] meshVerts;

    /// <summary>
    /// Holds the running flash coroutine so SetGoalMet can stop it before changing color.
    /// </summary>
    private IEnumerator flashChipRef;

    /// <summary>
    /// One cached half-second wait, reused by every step of the flash loop.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(.5f);

    void Awake()
    {
        if (statusQuad == null)
        {
            statusQuad = transform.FindChild("Status Quad").GetComponent<Quad>();
        }

        // A width set beforehand is applied as the note size, with no octave shift.
        if (width != 0)
        {
            SetSize(width, 0);
        }

        if (myTransform == null)
        {
            myTransform = transform;
        }

        if (myGameObject == null)
        {
            myGameObject = gameObject;
        }

        if (modifiers != null)
        {
            modifiers.SetOctaveModifier(0);
            modifiers.SetStepModifier(0);
        }

        octaveModifier = 0;
        stepModifier = 0;
    }

    public bool IsOnGridPosition(Vector2 position)
    {
        // The note covers width cells rightward from X on row Y; e.g. X=3, width=4 covers x 3
        // through 6, so x=7 is outside.
        if (position.x >= X && position.x < X + width &&
            position.y == Y)
        {
            return true;
        }

        return false;
    }

    public void SetSize(int size, int octaveMod, int stepMod = 0)
    {
        val = size;
        octaveModifier = octaveMod;
        stepModifier = stepMod;
        // Sizes other than 1, 2, 4, 8 and 16 keep the current sprite but still set width and
        // rebuild the quad.
        switch (size)
        {
            //8th Note
            case 1:
                spriteRenderer.sprite = eightNoteSprite;
                break;

            //Quarter Note
            case 2:
                spriteRenderer.sprite = quarterNoteSprite;
                break;

            //Half Note
            case 4:
                spriteRenderer.sprite = halfNoteSprite;
                break;

            //Whole Note
            case 8:
                spriteRenderer.sprite = wholeNoteSprite;
                break;

            //16th Note
            case 16:
                spriteRenderer.sprite = sixteenthNoteSprite;
                break;
        }

        if (modifiers != null)
        {
            modifiers.SetOctaveModifier(octaveMod);
            modifiers.SetStepModifier(stepModifier);
        }

        // A sixteenth note takes one cell, so size 16 maps to width 1; every other size is used as
        // the width directly.
        if (size == 16)
        {
            width = 1;
        }
        else
        {
            width = size;
        }
        // The quad width is reduced by offset, e.g. width 2 gives 1.95.
        statusQuad.Rebuild(.95f, width - offset, goalColor);
    }

    public void SetGoalMet(bool isGoalMet, bool wrongChip = false)
    {
        // Any running flash is stopped first so its loop cannot overwrite the new color.
        if (flashChipRef != null)
        {
            StopCoroutine(flashChipRef);
            flashChipRef = null;
        }

        if (isGoalMet)
        {
            statusQuad.changeVertColor(Color.green);
        }
        else if (wrongChip)
        {
            flashChipRef = FlashQuadColor();
            StartCoroutine(flashChipRef);
        }
        else
        {
            statusQuad.changeVertColor(goalColor);
        }
    }

    IEnumerator FlashQuadColor()
    {
        // Runs until SetGoalMet stops it; each color holds for half a second.
        while (true)
        {
            statusQuad.changeVertColor(goalColor);
            yield return wait;
            statusQuad.changeVertColor(Color.red);
            yield return wait;
        }
    }

    public void ChipTurnedIntoNeuron()
    {
        // Only the sprite and modifiers are hidden; the status quad stays visible.
        spriteRenderer.enabled = false;

        if (modifiers != null)
        {
            modifiers.HideAll();
        }
    }
}
