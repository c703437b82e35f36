namespace Belvevik.DTO
{
    /// <summary>
    /// A server setting; SettingApi.GetSetting converts Value to the type asked for.
    /// </summary>
    [System.Serializable]
    public class SettingDto
    {
        public string Type { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
