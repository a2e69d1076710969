/*
 * A view of a Model with per-entity states and switchable picking; both callbacks receive the view
 * and the picked Entity, the picking one returning a Boolean and the picked one returning nothing.
 */
using System;

namespace Fusion.Models {
    public delegate void    EntityPickedCallbackDelegate( IModelView modelView, Entity entity);
    public delegate Boolean EntityPickingCallbackDelegate( IModelView modelView, Entity entity);

    public interface IModelView {
        Model                       Model { get; set; }
        EntityStates                EntityStates { get; set; }
        Boolean                     IsPickingEnabled { get; set; }
        EntityPickingCallbackDelegate   EntityPickingCallback { get; set; }
        EntityPickedCallbackDelegate    EntityPickedCallback { get; set; }
    }
}
