namespace BackupAssemblies
{
    /// <summary>
    /// The command line of the patch installer: /Version:&lt;version&gt; and /PatchId:&lt;id&gt;,
    /// in any order. Other arguments are ignored, and a value not given stays null.
    /// </summary>
    public class Arguments
    {
        public string Version { get; private set; }
        public string PatchId { get; private set; }

        public Arguments(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.StartsWith("/Version:"))
                    Version = arg.Substring("/Version:".Length);
                else if (arg.StartsWith("/PatchId:"))
                    PatchId = arg.Substring("/PatchId:".Length);
            }
        }
    }
}
