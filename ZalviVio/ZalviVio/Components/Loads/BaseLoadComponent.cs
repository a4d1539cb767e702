/*
 * Abstract base for load components that adds no members of its own; its constructors only pass
 * their names and categories to BaseComponent.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace ZalviVio.Components.Loads
{
    public abstract class BaseLoadComponent : BaseComponent
    {
        public BaseLoadComponent() { }
        public BaseLoadComponent(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {

        }

    }
}
