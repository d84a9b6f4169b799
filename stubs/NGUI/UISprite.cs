// Stand-in for NGUI's UISprite: an atlas sprite widget, kept as its size and colour only; no atlas, no drawing.
public class UISprite : UIBasicSprite
{
}
