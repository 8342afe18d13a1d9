/*
 * A cut trigger's room object component, carrying a cutscene ID string.
 */
namespace World.Interfaces
{
	public interface ICutTrigger : IRoomObject
	{
		string CutsceneID { get; set; }
	}
}
