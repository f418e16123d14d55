/*
 * Picks one random file from the SampleImages folder beside the application and returns it as a
 * one-element sequence, recording a tracking action each time. The file list is read once, in the
 * constructor. A missing folder leaves the list null, and every later call then returns null.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Interfaces;
using Common.Tracking.Interfaces;
using Common.Tracking.Trackers;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Common.ImageLoader.Models
{
  internal class SampleImagesModel
  {
    private const string _sampleImagesFolder = "SampleImages";
    
    private readonly List<string> _sampleImagesCollection;
    private readonly IActionTracker _actionTracker;

    internal SampleImagesModel()
    {
      _actionTracker = new ActionTracker();
      var sampleImagesPath = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, _sampleImagesFolder );

      // With no folder the list stays null, which GetRandomSampleImagePath treats like an empty
      // list.
      if( !Directory.Exists( sampleImagesPath ) )
      {
        return;
      }

      // Every file in the folder is taken, with no filter on extension.
      var images = Directory.EnumerateFiles( sampleImagesPath );
      _sampleImagesCollection = new List<string>( images );
    }

    internal IEnumerable<string> LoadSampleImage()
    {
      var path = GetRandomSampleImagePath();

      if( string.IsNullOrEmpty( path ) )
      {
        return null;
      }

      // The tracker call is not awaited.
      Task.Run( () =>
      {
        _actionTracker.SampleImage();
      } );

      return new[] { path };
    }

    private string GetRandomSampleImagePath()
    {
      if( _sampleImagesCollection == null || _sampleImagesCollection.Count == 0 )
      {
        return string.Empty;
      }

      Random rand = new Random();
      // The upper bound of Next is exclusive, so with 3 files the index is 0, 1 or 2.
      var randomIndex = rand.Next( 0, _sampleImagesCollection.Count );
      return _sampleImagesCollection.ElementAt( randomIndex );
    }
  }
}
