/*
 * Component run on a world switch, with fade, priority and duration values, and told whether the
 * target is the workshop.
 */
using Framework.ES;

public interface IRunOnWorldSwitching : IComponent
{
    bool FadeIn { get; }
    int Priority { get; }
    float Duration { get; }

    void Execute(bool isWorkshop);
}
