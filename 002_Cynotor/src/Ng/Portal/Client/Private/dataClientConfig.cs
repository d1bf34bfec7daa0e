/*
 * Holds this client's distribution number and distribution size, each with its own set flag, and
 * treats the pair as Complete only once both are set. Each Set and Remove call compares Complete
 * before and after its change and raises a pending-change flag when the value flips. Reading
 * StatusChanged returns that flag and clears it.
 */
namespace Cynotor.Ng.Portal.Client.Private
{
    /// <summary>
    /// Contains summary data of the configuration data
    /// </summary>
    internal class dataClientConfig
    {
        private int _iMyDistributionSize;
        private bool _bSizeSet;
        private int _iMyDistributionNr;
        private bool _bDistributionSet;

        private bool _bStatusChanged;

        public dataClientConfig()
        {
            _bSizeSet = false;
            _bDistributionSet = false;

            // -1 stands for unset in the getters. ToString goes by the set flags instead and
            // prints "Not set".
            _iMyDistributionSize = -1;
            _iMyDistributionNr = -1;
            _bStatusChanged = false;
        }

        public int MyDistributionSize
        {
            get
            {
                return _iMyDistributionSize;
            }
        }

        public int MyDistribution
        {
            get
            {
                return _iMyDistributionNr;
            }
        }

        public bool Complete { get { return _bSizeSet && _bDistributionSet; } }

        public void SetDistributionSize(int iDistributionSize)
        {
            // For example, with the number set and the size not, Complete goes from false to true
            // here and the flag is raised. Setting the size again to another value keeps Complete
            // true and raises nothing.
            var ps = Complete;

            _iMyDistributionSize = iDistributionSize;
            _bSizeSet = true;

            if (ps != Complete)
            {
                _bStatusChanged = true;
            }
        }

        public void RemoveDistributionSize()
        {
            var ps = Complete;

            _iMyDistributionSize = -1;
            _bSizeSet = false;
            if (ps != Complete)
            {
                _bStatusChanged = true;
            }
        }

        public void SetDistribution(int iDistribution)
        {
            var ps = Complete;

            _iMyDistributionNr = iDistribution;
            _bDistributionSet = true;

            if (ps != Complete)
            {
                _bStatusChanged = true;
            }
        }

        public void RemoveDistribution()
        {
            bool ps = Complete;

            _iMyDistributionNr = -1;
            _bDistributionSet = false;
            if (ps != Complete)
            {
                _bStatusChanged = true;
            }
        }

        public bool StatusChanged
        {
            get 
            { 
                // The read clears the flag, so a second read returns false. A set followed by a
                // remove between two reads still reports true, even though Complete ends where it
                // began.
                var lc_changed = _bStatusChanged;
                _bStatusChanged = false;
                return lc_changed;
            }
        }

        public override string ToString()
        {
            return string.Format("dataClientConfig MyDistribution {{{0}}} MyDistributionSize{{{1}}}",
                _bDistributionSet ? _iMyDistributionNr.ToString() : "Not set", _bSizeSet ? _iMyDistributionSize.ToString() : "Not set");
        }
    }
}
