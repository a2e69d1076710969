namespace Fusion.Models {
    public enum EntityState {
        Normal,         // color from color map / current element color,
        Selected,       // color from selected color map / selected element color
        Grayed,         // color from gray color map   / gray element color,
        Ghosted,        // color from ghost color map  / ghost element color
    }
}
