namespace Obsalin
{
    public class Lead
    {
        public string Url { get; set; }
        public string Name { get; set; }
        public string ExtId { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string Website { get; set; }
        public string Photo { get; set; }
        public string Rating { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Location { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string OpenHours { get; set; }
        public string Category { get; set; }
        public int Progres { get; set; }
    }
}
