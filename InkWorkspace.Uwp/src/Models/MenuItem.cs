/*
 * A menu entry with a numeric id, an icon string and a description, set in the constructor and
 * still mutable afterwards.
 */
namespace InkWorkspace.Uwp.Models
{
    public class MenuItem
    {
        public MenuItem(int id, string icon, string description)
        {
            Id = id;
            Icon = icon;
            Description = description;
        }

        public int Id { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
    }
}
