/*
 * Adds and removes IComponent instances from an entity-system context.
 */
using Framework.ES;

public interface IEntitySystemContext
{
    void AddComponent(IComponent component);
    void RemoveComponent(IComponent component);
}
