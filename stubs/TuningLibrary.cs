// Stand-in for the Intel XTU SDK, which no registry serves and which drives the processor's tuning hardware.
// Its "hardware" is the file controls in STUBS_DIR (the working folder when unset): a control a line, id enabled default active.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Intel.Overclocking.SDK.Tuning
{
    public class ClientTuningControl
    {
        public uint Id { get; set; }
        public bool Enabled { get; set; }
        public decimal DefaultValue { get; set; }
        public decimal ActiveValue { get; set; }
    }

    public interface ITuningLibrary
    {
        void Initialize();
        List<ClientTuningControl> GetAvailableControls();
        ClientTuningControl GetControl(uint controlId);
        bool Tune(uint id, decimal value, out bool rebootRequired);
    }

    public class TuningLibrary : ITuningLibrary
    {
        public static readonly TuningLibrary Instance = new TuningLibrary();
        private List<ClientTuningControl> controls;
        private string file;

        public void Initialize()
        {
            file = Path.Combine(Environment.GetEnvironmentVariable("STUBS_DIR") ?? ".", "controls");
            controls = File.ReadAllLines(file)
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 0)
                .Select(f => new ClientTuningControl
                {
                    Id = uint.Parse(f[0], CultureInfo.InvariantCulture),
                    Enabled = f[1] == "1",
                    DefaultValue = decimal.Parse(f[2], CultureInfo.InvariantCulture),
                    ActiveValue = decimal.Parse(f[3], CultureInfo.InvariantCulture)
                }).ToList();
        }

        public List<ClientTuningControl> GetAvailableControls()
        {
            return controls;
        }

        public ClientTuningControl GetControl(uint controlId)
        {
            return controls.Find(c => c.Id == controlId);
        }

        public bool Tune(uint id, decimal value, out bool rebootRequired)
        {
            rebootRequired = false;
            ClientTuningControl control = GetControl(id);
            if (control == null)
            {
                return false;
            }
            control.ActiveValue = value;
            File.WriteAllLines(file, controls.Select(c => string.Format(CultureInfo.InvariantCulture,
                "{0} {1} {2} {3}", c.Id, c.Enabled ? 1 : 0, c.DefaultValue, c.ActiveValue)));
            return true;
        }
    }
}
