namespace NDVLab.LabEvent
{
    /// <summary>Marks an object that takes the lab's messages (named by InteractiveSlider; nothing is sent through it).</summary>
    public interface IMsgReceiver
    {
    }
}
