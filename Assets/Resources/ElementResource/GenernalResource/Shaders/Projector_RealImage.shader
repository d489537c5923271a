Shader "Projector/RealImage" {}
