namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    /// <summary>
    /// Mode of operation a command builds its control word for; devices without modes pass null.
    /// </summary>
    public interface IDeviceMode
    {
    }
}
