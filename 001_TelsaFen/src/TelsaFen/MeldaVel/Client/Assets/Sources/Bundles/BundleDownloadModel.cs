/*
 * Describes one downloadable bundle, built from a JSON-style dictionary, and reports download
 * progress in megabytes. Two models are equal when their id, hash (compared without regard to
 * case) and size match. URL and progress are left out of the comparison.
 */
using System;
using System.Collections;
using UniRx;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Bundles
{
  public sealed class BundleDownloadModel : IProgress<float>
  {
    public BundleDownloadModel()
    {
    }

    public BundleDownloadModel(IDictionary jsonDictionary)
    {
      // A missing key leaves the property at its default. A value of another type makes the cast
      // throw InvalidCastException, for example a boxed int under size_bytes cast to long.
      if (jsonDictionary.Contains("file_url")) Url = (string) jsonDictionary["file_url"];
      if (jsonDictionary.Contains("size_bytes")) Size = (long) jsonDictionary["size_bytes"];
      if (jsonDictionary.Contains("file_name")) Id = (string) jsonDictionary["file_name"];
      if (jsonDictionary.Contains("md5_hash")) Crc = (string) jsonDictionary["md5_hash"];
    }

    public string Id { get; set; }
    public string Url { get; set; }
    public string Crc { get; set; }
    public long Size { get; set; }
    public float Progress { get; private set; }

    public float TotalMb
    {
      get { return Size / (1024.0f * 1024.0f); }
    }

    public void Report(float value)
    {
      // Progress is the reported fraction times the total size. For example, 5,242,880 bytes gives
      // a TotalMb of 5, so Report(0.5) sets Progress to 2.5.
      Progress = value*TotalMb;
    }

    private bool Equals(BundleDownloadModel other)
    {
      return string.Equals(Id, other.Id) && string.Equals(Crc != null ? Crc.ToLower() : null, other.Crc != null ? other.Crc.ToLower() : null) && Size == other.Size;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is BundleDownloadModel && Equals((BundleDownloadModel) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Id != null ? Id.GetHashCode() : 0;
        // Crc is lowercased here just as in Equals, so models that are equal also hash alike.
        hashCode = (hashCode*397) ^ (Crc != null ? Crc.ToLower().GetHashCode() : 0);
        hashCode = (hashCode*397) ^ Size.GetHashCode();
        return hashCode;
      }
    }

    public override string ToString()
    {
      return string.Format("id: {0}, url: {1}, crc: {2}, size: {3}", Id, Url, Crc != null ? Crc.ToLower() : null, Size);
    }
  }
}
