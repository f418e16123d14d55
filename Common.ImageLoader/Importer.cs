/*
 * Routes image imports from drag-and-drop, the header, buttons and the bundled samples into one
 * shared ImportModel, tagging each call with its LoadEventEnum source. It also copies dropped
 * style files into the user styles folder. A single lazily created instance holds the models and
 * the plugin manager. Its constructor subscribes to StylesCopyed, so both that event and a local
 * style copy end in the same confirmation box. Image methods pass on ImportModel's result, except
 * where they return null early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.StyleSelectorEvents;
using Common.ImageLoader.Models;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Localization;
using Common.Logger;
using Common.Plugin;
using Prism.Events;

namespace Common.ImageLoader
{
  public class Importer
  {
    private static Importer _instance;
    private static object syncRoot = new Object();

    public static Importer Instance
    {
      get
      {
        // Double-checked locking: the outer test skips the lock once the instance exists, and the
        // inner one stops two threads that both saw null from each building an Importer.
        if( _instance == null )
        {
          lock( syncRoot )
          {
            if(_instance == null)
            {
              _instance = new Importer();
            }
          }
        }
        return _instance;
      }
    }
    
    /// <summary>
    /// This field is static but is set by the private constructor, so it only holds a value after
    /// Instance has first been read.
    /// </summary>
    private static IEventAggregator _eventAggregator;
    
    private readonly IPluginManager _plugin;
    private readonly ISetAllImages _setAllImages;
    private readonly ImportModel _importer;
    private readonly SampleImagesModel _sampleImageModel;
    
    private Importer()
    {
      _eventAggregator = EventContainer.EventInstance.EventAggregator;
      _plugin = PluginManager.Instance;
      _setAllImages = AllImages.InstanceSet;
      _importer = new ImportModel();
      _sampleImageModel = new SampleImagesModel();
      // The handler runs on the UI thread because it shows a MessageBox; the false argument makes
      // the aggregator keep only a weak reference to this subscriber.
      _eventAggregator.GetEvent<StylesCopyed>().Subscribe( OnStylesCopyed, ThreadOption.UIThread, false );
    }
    

    /// <summary>
    /// Each path is copied under its own file name into the user styles folder, overwriting any
    /// file with that name; a failed copy is logged and the loop moves on to the next path.
    /// </summary>
    public void AddStylesOnDrag( List<string> styles )
    {
      foreach( var style in styles )
      {
        var fileName = Path.GetFileName( style );
        // A path ending in a directory separator gives an empty file name and is skipped.
        if( !string.IsNullOrEmpty( fileName ) )
        {
          try
          {
            File.Copy( style, Path.Combine( PathConstants.UserStyles, fileName ), true );
          }
          catch( Exception ex )
          {
            Logger.Logger.LogCrash( ex );
          }
        }
      }

      // The confirmation depends only on the list being non-empty, not on how many copies
      // succeeded.
      if( styles.Count > 0 )
      {
        OnStylesCopyed();
      }
    }

    public async System.Threading.Tasks.Task<List<string>> AddImagesOnDrag( IEnumerable<string> fileNames, bool isReimport = false )
    {
      // In plugin mode dropped images are not imported, and the caller gets null instead of a
      // list.
      if( _plugin.IsPluginMode )
      {
        return null;
      }

      return await _importer.ImportImages( fileNames, Enums.LoadEventEnum.Drag, isReimport );
    }

    public async System.Threading.Tasks.Task<List<string>> AddImagesOnHeader( IEnumerable<string> fileNames )
    {
      return await _importer.ImportImages( fileNames, Enums.LoadEventEnum.Header, false );
    }

    public async System.Threading.Tasks.Task<List<string>> AddResetImagesOnButton( IEnumerable<string> fileNames )
    {
      // The session is cleared before importing, so the new files replace the current images
      // instead of joining them.
      _setAllImages.ClearSession();
      return await _importer.ImportImages( fileNames, Enums.LoadEventEnum.Button, false );
    }

    public async System.Threading.Tasks.Task<List<string>> AddImagesOnButton( IEnumerable<string> fileNames )
    {
      return await _importer.ImportImages( fileNames, Enums.LoadEventEnum.Button, false );
    }

    public async System.Threading.Tasks.Task<List<string>> AddSampleImages()
    {
      var samples = _sampleImageModel.LoadSampleImage();

      // Null or empty means there is no sample folder or no file in it, so no import is started.
      if( samples == null || !samples.Any() )
      {
        return null;
      }

      return await _importer.ImportImages( samples, Enums.LoadEventEnum.Sample, false );
    }
    
    public string GenerateErrorForNotLoadedFiles( IEnumerable<string> paths )
    {
      return _importer.GenerateErrorForNotLoadedFiles( paths );
    }

    private void OnStylesCopyed()
    {
      MessageBox.Show( "The style added to your collection.".Translate(), "Style has been successfully added.".Translate(), MessageBoxButton.OK,
        MessageBoxImage.Asterisk );
    }
  }
}
