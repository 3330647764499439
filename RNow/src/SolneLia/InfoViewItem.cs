/*
 * Describes one information view as a width share, a height share and an InfoViewType, held
 * together in a small value type.
 */
namespace SolneLia
{
    using System;


    using System.Windows;
    using System.Windows.Controls;

    using Welrano.RCPlugin.Venue;
    using PelvaNia.Framework;
                                                                            
    public struct InfoViewItem                                                                                  
    {
        public double WPercent;
        public double HPercent;
        public InfoViewType Type;

        /// <summary>
        /// Stores the arguments unchanged; neither percentage is range-checked, so any double is
        /// accepted.
        /// </summary>
        public InfoViewItem( double widthPercent, double heightPercent, InfoViewType type )
        {
            WPercent = widthPercent;
            HPercent = heightPercent;
            Type = type;
        }
    }

}
