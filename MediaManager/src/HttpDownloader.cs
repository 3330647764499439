using System;
using System.IO;
using System.Net;

namespace MediaManager
{
    /// <summary>
    /// Downloads one URL into a folder in 4096-byte chunks, reporting progress and errors through
    /// events.
    /// </summary>
    public class HttpDownloader
    {
        #region Event
        public event DownloadProgessHandler OnDownloadProgressChanged = null;
        public event DownloadErrorHandler OnDownloadError = null;
        #endregion

        private long length = 0;
        private long downloaded = 0;
        private string url = null, saveFolder = null;
        private HttpWebRequest request = null;
        private HttpWebResponse response = null;
        private Stream stream = null;
        private FileStream fileStream = null;
        private string fileLocation = null;

        /// <summary>
        /// When set, DoDownload returns without writing if the target file already exists.
        /// </summary>
        private bool ignoreWhenFileExist = false;
        #region Property
        public string FileLocation
        {
            get { return fileLocation; }
        }
        public string SavedFileName
        {
            set { savedFileName = value; }
        }
        public bool IgnoreWhenFileExist
        {
            set { ignoreWhenFileExist = value; }
        }
        #endregion

        private string savedFileName = "";

        bool isCancelDownload = false;

        public HttpDownloader(string saveFolder, string url)
        {
            this.saveFolder = saveFolder;
            this.url = url;
        }

        /// <summary>
        /// A download left part way through deletes its partial file when the object is finalized.
        /// </summary>
        ~HttpDownloader()
        {
            if (downloaded > 0 && downloaded < length)
            {
                Framework.UTrace.TraceOut.Error("File download failed. File path: {0}", fileLocation);
                //delete file
                CancelDownload();
            }
        }

        /// <summary>
        /// 침묵형(silent)네트워크 다운로드를 시작합니다.
        /// </summary>
        public void DoDownload()
        {
            int tmp_size = 0;
            try
            {
                // With no saved name set, the file is named after the text following the last
                // slash of the URL, without its query.
                string tmp_savedfilename = (savedFileName.Equals("")) ? Path.GetFileName(url.Split('?')[0]) : savedFileName;
                downloaded = 0;

                request = (HttpWebRequest)WebRequest.Create(url);
                response = (HttpWebResponse)request.GetResponse();

                //진행상태 이벤트가 등록되었을 경우에만 파일 크기를 구함
                if (OnDownloadProgressChanged != null)
                {
                    // The length is fetched only when a progress handler is attached; otherwise it
                    // stays 0 and the short-download check below never fires.
                    length = HttpDownloader.GetTargetFileSize(new Uri(url));
                }

                //웹 스트림을 열고 읽기 시작함
                stream = response.GetResponseStream();

                //파일 생성 및 열기을 생성
                fileLocation = Path.Combine(saveFolder, tmp_savedfilename);
                if (!Directory.Exists(saveFolder))
                {
                    Utility.CreateDirectory(saveFolder);
                }

                //기존 파일이 존재하면
                if (File.Exists(fileLocation))
                {
                    //파일 생성을 무시하는 옵션이 있다면 함수에서 빠져나감
                    if (ignoreWhenFileExist) return;

                    //파일 생성을 무시하는 옵션이 없다면 파일을 지움  
                    File.Delete(fileLocation);
                }
                FileInfo f = new FileInfo(fileLocation);
                FileStream tmp_newfileStream = f.Create();
                tmp_newfileStream.Close();
                tmp_newfileStream.Dispose();
                f = null;

                fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Write, FileShare.Write);
                //실제 다운로드 수행, 4096 바이트씩 파일에 쓰면서 진행상태 이벤트
                Byte[] bytes = new Byte[4096];
                while ((tmp_size = stream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    //Add to the length of the downloaded
                    downloaded += tmp_size;
                    //Write to the file
                    fileStream.Write(bytes, 0, tmp_size);

                    if (OnDownloadProgressChanged != null && length > 0)
                    {
                        // Percentage example: 2048 of 8192 bytes gives 25.
                        OnDownloadProgressChanged(new DownloadProgressInfo((int)(((float)downloaded / (float)length) * 100.0f)));
                    }
                }
                //웹 스트림을 닫음
                response.Close();
                //실제 받은 용량이 파일 사이즈보다 작으면(타임아웃) 일단 무조건 실패라고 판단함.(테스트 과정에서 발견된 예외적인 상황임)
                if (downloaded < length)
                {
                    fileStream.Close();
                    if (File.Exists(fileLocation))
                    {
                        File.Delete(fileLocation);
                    }
                    throw new WebException();
                }

                fileStream.Flush();
                //파일 스트림을 닫음
                fileStream.Close();
            }
            catch (FileNotFoundException)
            {
                //에러 처리
                if (OnDownloadError != null)
                {
                    OnDownloadError(ErrorType.FileNotFound);
                }
            }
            catch (UnauthorizedAccessException)
            {
                //에러 처리 - 명시된 제품 파일이 읽기전용이거나 접근 권한이 없기 때문에 생성할 수 없음
                if (OnDownloadError != null)
                {
                    OnDownloadError(ErrorType.LocationReadOnly);
                }
            }
            catch (ObjectDisposedException)
            {
                // CancelDownload on another thread closed the file or web stream under the loop.
                if (!isCancelDownload) throw;
            }
            catch (IOException)
            {
                if (!isCancelDownload) throw;
            }
            catch (WebException)
            {
                // A WebException caused by CancelDownload is not reported as an error.
                if (isCancelDownload) return;

                if (OnDownloadError != null)
                {
                    // With the internet reachable the failure is reported as FileNotFound,
                    // otherwise as InternetDisconnected.
                    if (Utility.SilentCheckInternet())
                    {
                        if (OnDownloadError != null)
                        {
                            OnDownloadError(ErrorType.FileNotFound);
                        }
                    }
                    else
                    {
                        if (OnDownloadError != null)
                        {
                            OnDownloadError(ErrorType.InternetDisconnected);
                        }
                    }
                }
            }
            finally
            {
                if (response != null) response.Close();
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                // Resetting the flag lets a later run report its own errors.
                isCancelDownload = false;
            }
        }

        /// <summary>
        /// 다운로드를 취소합니다.
        /// </summary>
        /// <returns></returns>
        public bool CancelDownload()
        {
            // Before a download has opened its response and file there is nothing to cancel, so
            // true is returned.
            if (response == null || fileStream == null) return true;
            try
            {
                isCancelDownload = true;

                fileStream.Close();
                fileStream.Dispose();
                response.Close();
                if (File.Exists(fileLocation))
                {
                    File.Delete(fileLocation);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// 다운로드 대상 파일 용량을 가져옵니다.
        /// </summary>
        /// <param name="url">다운로드 대상 파일이 있는 위치의 URI</param>
        /// <returns>다운로드 대상 파일 용량, 실패시 0</returns>
        public static long GetTargetFileSize(System.Uri url)
        {
            // Returns the server's Content-Length for a 200 response, or 0 on failure; it can be
            // -1 when the server sends no length.
            HttpWebRequest tmp_request = null;
            HttpWebResponse tmp_response = null;
            try
            {
                tmp_request = (HttpWebRequest)WebRequest.Create(url);
                // Both timeouts are 60000 ms, 60 seconds.
                tmp_request.Timeout = 60000;
                tmp_request.ReadWriteTimeout = 60000;
                tmp_response = (HttpWebResponse)tmp_request.GetResponse();
                if (tmp_response == null || tmp_response.StatusCode != HttpStatusCode.OK) return 0;
                return tmp_response.ContentLength;
            }
            catch (IOException e)
            {
                Framework.UTrace.TraceOut.Error(e);
            }
            catch (WebException e)
            {
                Framework.UTrace.TraceOut.Error(e);
            }
            finally
            {
                if (tmp_response != null)
                    tmp_response.Close();
                if (tmp_request != null)
                    tmp_request = null;
            }

            return 0;
        }
    }
}
