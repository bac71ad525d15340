// Stand-in for the sprite-UI kit's PackedSprite: a sprite from a packed atlas; it keeps only what SpriteRoot keeps.
public class PackedSprite : SpriteRoot
{
}
