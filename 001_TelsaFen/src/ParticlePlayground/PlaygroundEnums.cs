/*
 * Declares the option sets used to configure particle sources, sorting, events, manipulators,
 * transitions, turbulence and threading. None of the members have explicit values, so each takes
 * its position counting from zero. A field of one of these types that is never set reads as its
 * first member.
 */
using System;

namespace ParticlePlayground
{
	#region Enums

	public enum LERPTYPEC { PositionColor, Position, Color };
	public enum ONDONE { Inactivate, Destroy };
	public enum SORTINGC { Scrambled, ScrambledLinear, Burst, Linear, Reversed, NearestNeighbor, NearestNeighborReversed, Custom }
	public enum MASKSORTINGC { Linear, Reversed, Scrambled }
	public enum VELOCITYBENDINGTYPEC { SourcePosition, ParticleDeltaPosition }
	public enum EVENTTYPEC { Birth, Death, Collision, Time }
	public enum EVENTBROADCASTC { Target, EventListeners, Both }
	public enum EVENTINHERITANCEC { User, Particle, Source };
	public enum SOURCEC { State, Transform, WorldObject, SkinnedWorldObject, Script, Paint, Projection, Spline };
	public enum VALUEMETHOD { Constant, RandomBetweenTwoValues };
	public enum MINMAXVECTOR3METHOD { Rectangular, RectangularLinear, Spherical, SphericalLinear };
	public enum PIXELMODEC { Bilinear, Pixel32 }
	public enum TARGETSORTINGC { Scrambled, Linear, Reversed };
	public enum TRANSITIONTYPEC { Linear, EaseIn, EaseOut };
	/// <summary>
	/// Math is 17 here, counting from None at 0. Adding a member before it renumbers every later
	/// one, and an unset field reads as None.
	/// </summary>
	public enum MANIPULATORPROPERTYTYPEC
	{ None,
		Color,
		Velocity,
		AdditiveVelocity,
		Size,
		Target,
		Death,
		Attractor,
		Gravitational,
		Repellent,
		LifetimeColor,
		Vortex,
		MeshTarget,
		SkinnedMeshTarget,
		Turbulence,
		StateTarget,
		SplineTarget,
		Math }
	public enum MANIPULATORSHAPEC { Sphere, Box };
	public enum MATHMANIPULATORTYPE { Sin, Cos, Lerp, Add, Subtract }
	public enum MATHMANIPULATORCLAMP { None, ClampInValue, ClampOutValue }
	public enum MATHMANIPULATORPROPERTY { Size, Rotation, Velocity, Position }
	public enum MANIPULATORPROPERTYTRANSITIONC { None, Lerp, Linear }
	/// <summary>
	/// This is the TRANSITIONTYPEC list with Inherit added in front, so Linear is 0 there and 1
	/// here. The two types match by name, not by cast.
	/// </summary>
	public enum INDIVIDUALTRANSITIONTYPEC { Inherit, Linear, EaseIn, EaseOut }
	public enum MANIPULATORTYPEC { None, Attractor, AttractorGravitational, Repellent, Property, Combined, Vortex }
	public enum COLORMETHOD { Lifetime, ParticleArray }
	public enum COLORSOURCEC { Source, LifetimeColor, LifetimeColors }
	public enum OVERFLOWMODEC { SourceTransform, World, SourcePoint }
	public enum COLLISIONTYPEC { Physics3D, Physics2D }
    public enum BRUSHDETAILC { Perfect, High, Medium, Low }

	public enum TURBULENCETYPE {None, Simplex, Perlin }
	public enum SPLINETARGETMETHOD {SplineTime, ParticleTime }
	public enum NEARESTNEIGHBORORIGINMETHOD { SourcePoint, Vector3, Transform }
    /// <summary>
    /// Automatic exists only here; the local variant below replaces it with Inherit.
    /// </summary>
    public enum ThreadMethod { NoThreads, OnePerSystem, OneForAll, Automatic }
    /// <summary>
    /// Shared names do not share numbers: NoThreads is 0 in ThreadMethod but 1 here, because
    /// Inherit takes 0. A cast between the two types therefore shifts the meaning instead of
    /// matching names.
    /// </summary>
    public enum ThreadMethodLocal { Inherit, NoThreads, OnePerSystem, OneForAll }
    public enum ThreadMethodComponent { InsideParticleCalculation, OnePerSystem, OneForAll }
    public enum TrackingMethod { ManipulatorId, ParticleId }

    #endregion
}
