/*
 * Works like ScrollingBackground but on a list of UI Images, using world positions and the
 * trailing image's own sprite size. Each Update first relocates any image past disappearPoint,
 * then moves all of them. safetyDistance shortens the spacing so neighbouring images overlap
 * slightly.
 */
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
// Inside the namespace, so MoreLinq's MinBy and MaxBy are found before System.Linq's.
using MoreLinq;
public class SimpleScrolling : MonoBehaviour
{
    public Transform spawnPoint;
    public Transform disappearPoint;
    public List<Image> images;
    public bool active;
    public Direction direction;
    public float scrollingSpeed;
    public float safetyDistance;

    // Update is called once per frame
    void Update()
    {
        // Relocation runs before the move here, the reverse of ScrollingBackground.
        if (active)
        {
            CheckRelocation(direction);
            ScrollTransform(direction);
        }
    }
    private void CheckRelocation(Direction direction)
    {
        foreach (var image in images)
        {
            if (direction == Direction.up && image.transform.position.y > disappearPoint.position.y ||
                direction == Direction.down && image.transform.position.y < disappearPoint.position.y ||
                direction == Direction.left && image.transform.position.x < disappearPoint.position.x ||
                direction == Direction.right && image.transform.position.x > disappearPoint.position.x)
            {
                image.transform.position = ReturnSpawnPosition(ReturnLastImage(images, direction),direction);
            }
        }
    }
    private void ScrollTransform(Direction direction)
    {
        foreach (var image in images)
        {

            // Translate moves along the image's local axes by default.
            image.transform.Translate(direction.ToVector2() * scrollingSpeed * Time.deltaTime);
        }

    }
    /// <summary>
    /// Example: scrolling up with the lowest image at y -5, a sprite 6 tall and safetyDistance 0.1,
    /// the recycled image goes to y -10.9 with x unchanged.
    /// </summary>
    private Vector2 ReturnSpawnPosition(Image lastImage, Direction direction)
    {
        return new Vector3((direction == Direction.up || direction == Direction.down) ? lastImage.transform.position.x : lastImage.transform.position.x + (lastImage.sprite.bounds.size.x - safetyDistance) * (direction == Direction.right ? -1 : 1),
            (direction == Direction.left || direction == Direction.right) ? lastImage.transform.position.y : lastImage.transform.position.y + (lastImage.sprite.bounds.size.y - safetyDistance) * (direction == Direction.up ? -1 : 1), lastImage.transform.position.z);
    }
    /// <summary>
    /// Picks the trailing image the same way ScrollingBackground picks its trailing row, by world
    /// position.
    /// </summary>
    private Image ReturnLastImage(List<Image> images, Direction direction)
    {
        switch (direction)
        {
            case Direction.right:
                return images.MinBy(image => image.transform.position.x);
            case Direction.left:
                return images.MaxBy(image => image.transform.position.x);
            case Direction.down:
                return images.MaxBy(image => image.transform.position.y);
            case Direction.up:
                return images.MinBy(image => image.transform.position.y);
        }
        return null;
    }
}
}
