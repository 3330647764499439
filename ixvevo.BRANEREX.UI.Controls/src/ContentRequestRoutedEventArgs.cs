/*
 * Routed event arguments that carry a date and a counter as well as the event and its source; both
 * values are fixed at construction and exposed read-only.
 */
using System;
using System.Windows;
using ixvevo.BRANEREX.UI.Business;

namespace ixvevo.BRANEREX.UI.Controls {
    public class ContentRequestRoutedEventArgs : RoutedEventArgs {
        private DateTime _initializationDate;
        private int _counter;

        public DateTime InitializationDate {
            get { return _initializationDate; }
        }

        public int Counter {
            get { return _counter; }
        }

        /// <summary>
        /// Both values are stored exactly as given, with no checks; routedEvent and source go to
        /// the RoutedEventArgs base.
        /// </summary>
        public ContentRequestRoutedEventArgs(RoutedEvent routedEvent, object source, DateTime initializationDate, int Counter)
            : base(routedEvent, source) {
            _initializationDate = initializationDate;
            _counter = Counter;
        }
    }
}
