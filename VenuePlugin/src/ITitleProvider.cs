/*
 * Contract for a catalog source that fills caller-supplied collections with titles, per-title SKUs
 * and genres.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Welrano.RCPlugin.Venue
{
    public interface ITitleProvider
    {
        void getAllTitles(ObservableCollection<MovieTitle> titles);
        void getSkus(MovieTitle title, ObservableCollection<Sku> skus);
        void getGenres(MovieTitle title, List<string> genres);
    }
}
