// Stand-in for the sprite-UI kit's EZInputDelegate: the callback a control calls with each pointer event it gets.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
