/*
 * Two protocol-buffer message classes for the CapturedView schema: OrthogonalCamera holds three
 * nested PointOrDirection messages plus three optional doubles, and ClippingPlane holds two nested
 * PointOrDirection messages. Each class writes itself through InternalWriteTo, which emits the
 * present fields in field-number order after a tag, and CalculateSize predicts the byte count that
 * writing will produce. Parsing goes through InternalMergeFrom, which reads tags until the reader
 * returns 0 and keeps unrecognised fields in an UnknownFieldSet so they are written back
 * unchanged. Nested messages count as present when non-null, while the OrthogonalCamera doubles
 * track presence in the bit mask _hasBits0. Copy constructors clone nested messages, and MergeFrom
 * folds another instance into this one field by field.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace CalsaTo.Integrations.Common.ProtobufSerialization.Messages {

  [global::System.Serializable]
  public sealed partial class OrthogonalCamera : pb::IMessage<OrthogonalCamera>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory supplies a fresh, empty OrthogonalCamera that decoding then
    /// fills through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<OrthogonalCamera> _parser = new pb::MessageParser<OrthogonalCamera>(() => new OrthogonalCamera());
    /// <summary>
    /// Stores fields read under tags this class does not recognise; it stays null until one is met
    /// and is written after the known fields, so those fields survive a read-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence mask for the three doubles: bit 1 is ViewFrustumWidth, bit 2 ViewFrustumHeight and
    /// bit 4 AspectRatio. A set bit makes the field written and hashed, so an explicit 0 is sent on
    /// the wire while an absent value is not.
    /// </summary>
    private int _hasBits0;

    /// <summary>
    /// Entry point for decoding: the parser creates an empty instance and merges the input bytes
    /// into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<OrthogonalCamera> Parser { get { return _parser; } }

    /// <summary>
    /// Schema description used by reflection and JSON formatting; it is entry 8 of the file
    /// descriptor's message types, so that index must stay in step with the message order in the
    /// schema.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.CapturedViewReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Starts with every nested message null, every double 0 and no presence bits set;
    /// OnConstruction is a partial hook another part of the class may implement.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OrthogonalCamera() {
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Copy constructor: copies the presence mask and raw double values directly, and clones each
    /// non-null nested message so the copy shares none of them with the source; a null nested
    /// message stays null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OrthogonalCamera(OrthogonalCamera other) : this() {
      // Copied whole so the copy reports the same Has state, including fields that were set and
      // then cleared.
      _hasBits0 = other._hasBits0;
      cameraViewPoint_ = other.cameraViewPoint_ != null ? other.cameraViewPoint_.Clone() : null;
      cameraDirection_ = other.cameraDirection_ != null ? other.cameraDirection_.Clone() : null;
      cameraUpVector_ = other.cameraUpVector_ != null ? other.cameraUpVector_.Clone() : null;
      viewFrustumWidth_ = other.viewFrustumWidth_;
      viewFrustumHeight_ = other.viewFrustumHeight_;
      aspectRatio_ = other.aspectRatio_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns an independent copy through the copy constructor, so edits to the copy's nested
    /// messages leave this instance untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public OrthogonalCamera Clone() {
      return new OrthogonalCamera(this);
    }

    /// <summary>Field number for the "CameraViewPoint" field.</summary>
    public const int CameraViewPointFieldNumber = 1;
    /// <summary>
    /// Null means absent; InternalWriteTo, CalculateSize and GetHashCode all skip it then.
    /// </summary>
    private global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection cameraViewPoint_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection CameraViewPoint {
      get { return cameraViewPoint_; }
      // Stores the reference as given, null included, without copying, so later edits to the
      // passed object show up here.
      set {
        cameraViewPoint_ = value;
      }
    }

    /// <summary>Field number for the "CameraDirection" field.</summary>
    public const int CameraDirectionFieldNumber = 2;
    /// <summary>
    /// Null means absent, as for cameraViewPoint_.
    /// </summary>
    private global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection cameraDirection_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection CameraDirection {
      get { return cameraDirection_; }
      set {
        cameraDirection_ = value;
      }
    }

    /// <summary>Field number for the "CameraUpVector" field.</summary>
    public const int CameraUpVectorFieldNumber = 3;
    /// <summary>
    /// Null means absent, as for cameraViewPoint_.
    /// </summary>
    private global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection cameraUpVector_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection CameraUpVector {
      get { return cameraUpVector_; }
      set {
        cameraUpVector_ = value;
      }
    }

    /// <summary>Field number for the "ViewFrustumWidth" field.</summary>
    public const int ViewFrustumWidthFieldNumber = 4;
    /// <summary>
    /// Value the getter reports while bit 1 of _hasBits0 is clear.
    /// </summary>
    private readonly static double ViewFrustumWidthDefaultValue = 0D;

    private double viewFrustumWidth_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ViewFrustumWidth {
      // Reads through the mask, so after ClearViewFrustumWidth the old value stays in the field
      // but the getter returns 0.
      get { if ((_hasBits0 & 1) != 0) { return viewFrustumWidth_; } else { return ViewFrustumWidthDefaultValue; } }
      set {
        // Any assignment, 0 included, marks the field present, so it will be written and hashed.
        _hasBits0 |= 1;
        viewFrustumWidth_ = value;
      }
    }
    /// <summary>Gets whether the "ViewFrustumWidth" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasViewFrustumWidth {
      get { return (_hasBits0 & 1) != 0; }
    }
    /// <summary>Clears the value of the "ViewFrustumWidth" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearViewFrustumWidth() {
      // Drops only the bit; viewFrustumWidth_ keeps its old value, which the getter hides and the
      // next set overwrites.
      _hasBits0 &= ~1;
    }

    /// <summary>Field number for the "ViewFrustumHeight" field.</summary>
    public const int ViewFrustumHeightFieldNumber = 5;
    private readonly static double ViewFrustumHeightDefaultValue = 0D;

    private double viewFrustumHeight_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double ViewFrustumHeight {
      // Same pattern as ViewFrustumWidth, guarded by bit 2 instead of bit 1.
      get { if ((_hasBits0 & 2) != 0) { return viewFrustumHeight_; } else { return ViewFrustumHeightDefaultValue; } }
      set {
        _hasBits0 |= 2;
        viewFrustumHeight_ = value;
      }
    }
    /// <summary>Gets whether the "ViewFrustumHeight" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasViewFrustumHeight {
      get { return (_hasBits0 & 2) != 0; }
    }
    /// <summary>Clears the value of the "ViewFrustumHeight" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearViewFrustumHeight() {
      _hasBits0 &= ~2;
    }

    /// <summary>
    /// Field 6 is a double, so its wire tag is (6 &lt;&lt; 3) | 1 = 49, the value used in
    /// InternalWriteTo and InternalMergeFrom.
    /// </summary>
    public const int AspectRatioFieldNumber = 6;
    private readonly static double AspectRatioDefaultValue = 0D;

    private double aspectRatio_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double AspectRatio {
      // Guarded by bit 4 of the mask; while that bit is unset this reads as 0.
      get { if ((_hasBits0 & 4) != 0) { return aspectRatio_; } else { return AspectRatioDefaultValue; } }
      set {
        _hasBits0 |= 4;
        aspectRatio_ = value;
      }
    }
    /// <summary>Gets whether the "AspectRatio" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasAspectRatio {
      get { return (_hasBits0 & 4) != 0; }
    }
    /// <summary>Clears the value of the "AspectRatio" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearAspectRatio() {
      _hasBits0 &= ~4;
    }

    /// <summary>
    /// The object overload converts with as, so a null argument or one of another type reaches the
    /// typed overload as null and yields false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as OrthogonalCamera);
    }

    /// <summary>
    /// Value equality: nested messages are compared through their own Equals, the doubles bit for
    /// bit, and then the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(OrthogonalCamera other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(CameraViewPoint, other.CameraViewPoint)) return false;
      if (!object.Equals(CameraDirection, other.CameraDirection)) return false;
      if (!object.Equals(CameraUpVector, other.CameraUpVector)) return false;
      // The bitwise comparer treats two NaNs with identical bits as equal and 0.0 and -0.0 as
      // different, unlike ==. The values come from the getters, so an unset field compares as 0.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ViewFrustumWidth, other.ViewFrustumWidth)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ViewFrustumHeight, other.ViewFrustumHeight)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(AspectRatio, other.AspectRatio)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-null nested message, each double whose presence
    /// bit is set, and the unknown fields when any exist.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (cameraViewPoint_ != null) hash ^= CameraViewPoint.GetHashCode();
      if (cameraDirection_ != null) hash ^= CameraDirection.GetHashCode();
      if (cameraUpVector_ != null) hash ^= CameraUpVector.GetHashCode();
      if (HasViewFrustumWidth) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ViewFrustumWidth);
      if (HasViewFrustumHeight) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ViewFrustumHeight);
      if (HasAspectRatio) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(AspectRatio);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Returns the message as diagnostic JSON text, which suits logging and debugging.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Public writer; WriteRawMessage routes the stream into InternalWriteTo below.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Writes the present fields in field-number order, each after its tag, which is (field number
    /// &lt;&lt; 3) | wire type. Nested messages use wire type 2, giving tags 10, 18 and 26, and
    /// WriteMessage adds a length prefix. Doubles use wire type 1 (fixed 64-bit), giving tags 33,
    /// 41 and 49. Unknown fields come last.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (cameraViewPoint_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(CameraViewPoint);
      }
      if (cameraDirection_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(CameraDirection);
      }
      if (cameraUpVector_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(CameraUpVector);
      }
      if (HasViewFrustumWidth) {
        output.WriteRawTag(33);
        output.WriteDouble(ViewFrustumWidth);
      }
      if (HasViewFrustumHeight) {
        output.WriteRawTag(41);
        output.WriteDouble(ViewFrustumHeight);
      }
      if (HasAspectRatio) {
        output.WriteRawTag(49);
        output.WriteDouble(AspectRatio);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must agree byte for byte with InternalWriteTo. Each nested message costs one tag byte plus
    /// ComputeMessageSize, which counts its length prefix and body. Each present double costs one
    /// tag byte plus 8 bytes, so all three set add 27.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (cameraViewPoint_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CameraViewPoint);
      }
      if (cameraDirection_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CameraDirection);
      }
      if (cameraUpVector_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CameraUpVector);
      }
      if (HasViewFrustumWidth) {
        size += 1 + 8;
      }
      if (HasViewFrustumHeight) {
        size += 1 + 8;
      }
      if (HasAspectRatio) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges other into this instance. Nested messages are merged recursively rather than
    /// replaced, doubles are overwritten only where other has them set, and other's unknown fields
    /// are added to this one's. A null argument leaves this instance unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(OrthogonalCamera other) {
      if (other == null) {
        return;
      }
      if (other.cameraViewPoint_ != null) {
        if (cameraViewPoint_ == null) {
          // Creates an empty target first, so merging copies other's contents into it and does not
          // keep other's instance here.
          CameraViewPoint = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
        }
        CameraViewPoint.MergeFrom(other.CameraViewPoint);
      }
      if (other.cameraDirection_ != null) {
        if (cameraDirection_ == null) {
          CameraDirection = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
        }
        CameraDirection.MergeFrom(other.CameraDirection);
      }
      if (other.cameraUpVector_ != null) {
        if (cameraUpVector_ == null) {
          CameraUpVector = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
        }
        CameraUpVector.MergeFrom(other.CameraUpVector);
      }
      if (other.HasViewFrustumWidth) {
        ViewFrustumWidth = other.ViewFrustumWidth;
      }
      if (other.HasViewFrustumHeight) {
        ViewFrustumHeight = other.ViewFrustumHeight;
      }
      if (other.HasAspectRatio) {
        AspectRatio = other.AspectRatio;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses from a stream by passing it to InternalMergeFrom; values already present are merged
    /// into, not reset.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0, which marks the end of the input or of the current
    /// length limit. Each tag is (field number &lt;&lt; 3) | wire type, matching the values written
    /// by InternalWriteTo.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any tag not listed below, including a known field number sent with another wire type,
          // is kept in _unknownFields rather than dropped.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // When the same nested field appears more than once, the later occurrence merges into
          // the instance already read instead of replacing it.
          case 10: {
            if (cameraViewPoint_ == null) {
              CameraViewPoint = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
            }
            input.ReadMessage(CameraViewPoint);
            break;
          }
          case 18: {
            if (cameraDirection_ == null) {
              CameraDirection = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
            }
            input.ReadMessage(CameraDirection);
            break;
          }
          case 26: {
            if (cameraUpVector_ == null) {
              CameraUpVector = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
            }
            input.ReadMessage(CameraUpVector);
            break;
          }
          // For each double the last occurrence wins, and the setter also sets the presence bit,
          // so a decoded 0 counts as present.
          case 33: {
            ViewFrustumWidth = input.ReadDouble();
            break;
          }
          case 41: {
            ViewFrustumHeight = input.ReadDouble();
            break;
          }
          case 49: {
            AspectRatio = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Clipping plane definition. No clipping behind the specified Position and spanning towards the
  /// direction of the Normal.
  /// </summary>
  [global::System.Serializable]
  public sealed partial class ClippingPlane : pb::IMessage<ClippingPlane>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory creates an empty ClippingPlane for decoding to fill.
    /// </summary>
    private static readonly pb::MessageParser<ClippingPlane> _parser = new pb::MessageParser<ClippingPlane>(() => new ClippingPlane());
    /// <summary>
    /// Unrecognised fields kept for round trips; null until one is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ClippingPlane> Parser { get { return _parser; } }

    /// <summary>
    /// Entry 9 of the file descriptor's message types; the index must follow the message order in
    /// the schema.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.CapturedViewReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClippingPlane() {
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Clones both nested messages so the copy is independent. There is no presence mask because
    /// both fields are messages, and a message counts as present when it is non-null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClippingPlane(ClippingPlane other) : this() {
      position_ = other.position_ != null ? other.position_.Clone() : null;
      normal_ = other.normal_ != null ? other.normal_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ClippingPlane Clone() {
      return new ClippingPlane(this);
    }

    /// <summary>Field number for the "Position" field.</summary>
    public const int PositionFieldNumber = 1;
    /// <summary>
    /// Null means absent; such a field is neither written nor hashed.
    /// </summary>
    private global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection position_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection Position {
      get { return position_; }
      // Stores the reference as given, without copying.
      set {
        position_ = value;
      }
    }

    /// <summary>Field number for the "Normal" field.</summary>
    public const int NormalFieldNumber = 2;
    /// <summary>
    /// Null means absent, as for position_.
    /// </summary>
    private global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection normal_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection Normal {
      get { return normal_; }
      set {
        normal_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ClippingPlane);
    }

    /// <summary>
    /// Compares Position and Normal through their own Equals, then the unknown fields; the same
    /// instance or a null argument short-circuits first.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ClippingPlane other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Position, other.Position)) return false;
      if (!object.Equals(Normal, other.Normal)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-null nested message and of the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (position_ != null) hash ^= Position.GetHashCode();
      if (normal_ != null) hash ^= Normal.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Position is field 1 and Normal field 2, both length-delimited, which gives tags 10 and 18;
    /// unknown fields are written after them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (position_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Position);
      }
      if (normal_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Normal);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Each present nested message adds one tag byte plus its length-prefixed size; the total must
    /// match what InternalWriteTo writes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (position_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Position);
      }
      if (normal_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Normal);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges each nested message from other recursively, creating an empty target here first if
    /// needed, then adds other's unknown fields; a null argument is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ClippingPlane other) {
      if (other == null) {
        return;
      }
      if (other.position_ != null) {
        if (position_ == null) {
          Position = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
        }
        Position.MergeFrom(other.Position);
      }
      if (other.normal_ != null) {
        if (normal_ == null) {
          Normal = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
        }
        Normal.MergeFrom(other.Normal);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0; tags 10 and 18 fill Position and Normal, and anything
    /// else goes to _unknownFields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGenerated()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // A repeated Position occurrence merges into the instance already read instead of
          // replacing it.
          case 10: {
            if (position_ == null) {
              Position = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
            }
            input.ReadMessage(Position);
            break;
          }
          case 18: {
            if (normal_ == null) {
              Normal = new global::CalsaTo.Integrations.Common.ProtobufSerialization.Messages.PointOrDirection();
            }
            input.ReadMessage(Normal);
            break;
          }
        }
      }
    }
  }

}
