/*
 * Endless scrolling background made of rows that move together in one direction and are recycled.
 * Each Update moves every row, then moves any row that has passed disappearPoint on the scroll
 * axis to one sprite length behind the trailing row, so the strip never runs out. The sprite size
 * comes from the first SpriteRenderer, or from the first Image when there are no renderers. With
 * neither, nothing is relocated.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
// Inside the namespace, so MoreLinq's MinBy and MaxBy are found before System.Linq's.
using MoreLinq;
public class ScrollingBackground : MonoBehaviour
{
    public bool active;

    public Direction direction;

    public List<Transform> rows;

    public  List<SpriteRenderer> spriteRenderers;
    public List<Image> images;

    private Vector2 spawnPosition;

    public float scrollingSpeed;

    public Transform disappearPoint;

    public Transform spawnPoint;

    // Update is called once per frame
    void Update()
    {
        if (active)
        {
            ScrollTransform(direction);
            CheckRelocation(direction);
        }
    }
    private void ScrollTransform(Direction direction)
    {
              
        foreach (var row in rows)
        {

            // Translate moves along the row's own local axes by default, at scrollingSpeed units
            // per second.
            row.transform.Translate(direction.ToVector2() * scrollingSpeed * Time.deltaTime);
        }
        
    }
    private void CheckRelocation(Direction direction)
    {
        foreach (var row in rows)
        {
            // This test uses local positions, while ReturnLastRow compares world positions.
            if (direction == Direction.up && row.transform.localPosition.y > disappearPoint.localPosition.y ||
                direction == Direction.down && row.transform.localPosition.y < disappearPoint.localPosition.y ||
                direction == Direction.left && row.transform.localPosition.x < disappearPoint.localPosition.x ||
                direction == Direction.right && row.transform.localPosition.x > disappearPoint.localPosition.x)
            {
                // The size of this first sprite is used for every row.
                if (spriteRenderers.Any())
                {
                    spawnPosition = ReturnSpawnPosition(ReturnLastRow(rows, direction), spriteRenderers[0], direction);
                }
                else if (images.Any())
                {
                    spawnPosition = ReturnSpawnPosition(ReturnLastRow(rows, direction), images[0], direction);
                }
                else
                {
                    // With no sprite source the method returns at once, leaving the remaining rows
                    // unchecked as well.
                    return;
                }
                // Because the row moves inside the loop, later rows in the same pass see it as the
                // new trailing row.
                row.transform.localPosition = spawnPosition;
            }
        }
    }
    /// <summary>
    /// Example: scrolling left with the trailing row at x 10 and a sprite 4 wide, the recycled row
    /// goes to x 14 with y unchanged.
    /// </summary>
    private Vector2 ReturnSpawnPosition(Transform lastRow, SpriteRenderer spriteRenderer, Direction direction)
    {
        // Left or right movement moves x by the sprite width, and up or down moves y by the height
        // (back against the movement), so the row lands one sprite behind the last row on the axis it scrolls on.
        return new Vector2((direction == Direction.up || direction == Direction.down) ? lastRow.localPosition.x : lastRow.localPosition.x + spriteRenderer.sprite.bounds.size.x * (direction == Direction.right ? -1 : 1),
            (direction == Direction.up || direction == Direction.down) ? lastRow.localPosition.y + spriteRenderer.sprite.bounds.size.y * (direction == Direction.up ? -1 : 1) : lastRow.localPosition.y);
    }
    private Vector2 ReturnSpawnPosition(Transform lastRow, Image image, Direction direction)
    {
        return new Vector2((direction == Direction.up || direction == Direction.down) ? lastRow.localPosition.x : lastRow.localPosition.x + image.sprite.bounds.size.x * (direction == Direction.right ? -1 : 1),
            (direction == Direction.up || direction == Direction.down) ? lastRow.localPosition.y + image.sprite.bounds.size.y * (direction == Direction.up ? -1 : 1) : lastRow.localPosition.y);
    }
    /// <summary>
    /// The trailing row is the one farthest from the exit side: lowest x moving right, highest x
    /// moving left, highest y moving down, lowest y moving up. Direction.none gives null, but this
    /// is only called after one of the four directions matched.
    /// </summary>
    private Transform ReturnLastRow(List<Transform> rows, Direction direction)
    {
        switch (direction)
        {
            case Direction.right:
                return rows.MinBy(row => row.transform.position.x);
            case Direction.left:
                return rows.MaxBy(row => row.transform.position.x);
            case Direction.down:
                return rows.MaxBy(row => row.transform.position.y);
            case Direction.up:
                return rows.MinBy(row => row.transform.position.y);
        }
        return null;
    }
}
}
