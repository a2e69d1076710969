namespace Fusion.UI {
    /// <summary>
    /// <para>The drawing style used for the splitter grip.</para>
    /// </summary>
    public enum GripStyle {
        /// <summary>
        /// <para>A flat shapeless grip.</para>
        /// </summary>
        Flat,
        /// <summary>
        /// <para>A rounded (beveled) grip.</para>
        /// </summary>
        Beveled,
    }
}
